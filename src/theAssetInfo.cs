using UnityEngine;
using static OptimizationOutputDoNext;

/// <summary>
/// The asset that one row of the optimisation list stands for.
/// </summary>
public class theAssetInfo : MonoBehaviour
{
    public AssetInfo theAsset;
}
