using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.llama.GUI
{
    /// <summary>
    /// Shared confirmation popup; whoever opens it sets the message and the Yes/No actions.
    /// </summary>
    public class GUIPopupWindow : MonoBehaviour
    {
        public Button YesButton;
        public Button NoButton;
        public Text MessageLabel;
    }
}
