using UnityEngine;
using UnityEngine.UI;

namespace MysteryMatch
{
    /// <summary>
    /// The box that shows error and exception logs; Visible shows or hides its panel.
    /// </summary>
    public class ErrorMessageBox : MonoBehaviour
    {
        public GameObject Panel;
        public Text MessageText;

        public bool Visible
        {
            get { return Panel.activeSelf; }
            set { Panel.SetActive(value); }
        }

        public void ShowMessageBox(string text)
        {
            MessageText.text = text;
            Visible = true;
        }
    }
}
