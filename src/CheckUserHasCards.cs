using UnityEngine;

/// <summary>
/// The payment panel; noCardPlaceHolderWords is the text shown when the user can't be charged.
/// </summary>
public class CheckUserHasCards : MonoBehaviour
{
    public GameObject noCardPlaceHolderWords;
}
