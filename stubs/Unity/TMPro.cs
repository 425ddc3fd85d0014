// Stand-in for TextMeshPro (TMPro): a text component and a dropdown with its options.
using System.Collections.Generic;

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : UnityEngine.MonoBehaviour
    {
        public List<OptionData> options = new List<OptionData>();
        public int value;

        public class OptionData
        {
            public string text;
            public OptionData(string text) => this.text = text;
        }
    }
}
