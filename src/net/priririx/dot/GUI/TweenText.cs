/*
 * Shows a localized label followed by a repeating run of trailing characters. Start looks up the
 * base text once and schedules UpdateText every interval seconds. Each call shows the base text
 * with zero, one, two, then three copies of addingChar, and then starts again from none.
 */
using UnityEngine;
using UnityEngine.UI;
using net.priririx.Lang;

namespace net.priririx.dot.GUI
{
    [RequireComponent(typeof(Text))]
    public class TweenText : MonoBehaviour
    {
        [SerializeField]
        private string section;
        [SerializeField]
        private string key;
        [SerializeField]
        private string addingChar = ".";
        [SerializeField]
        private float interval = 1.0f;

        private Text textLabel;
        private string defaultText;

        private int countAddingChars = 0;


        void Start()
        {
            textLabel = GetComponent<Text>();
            defaultText = LanguageManager.Instance.GetText(section, key);
            // Unity finds the method by this string, so it must match the method name exactly. The
            // delay is 0, so the bare text appears on the first call, before any interval has
            // passed.
            InvokeRepeating("UpdateText", 0.0f, interval);
        }

        private void UpdateText() 
        { 
            switch (countAddingChars )
            {
                case 0:
                    textLabel.text = defaultText;
                    break;
                case 1:
                    textLabel.text = defaultText + addingChar;
                    break;
                case 2:
                    textLabel.text = defaultText + addingChar + addingChar;
                    break;
                case 3:
                    textLabel.text = defaultText + addingChar + addingChar + addingChar;
                    break;
            }

            // The counter runs 0,1,2,3,0,... For example, with interval 1 and addingChar ".", the
            // label goes "X", "X.", "X..", "X...", so one full cycle takes four seconds.
            countAddingChars = (countAddingChars == 3) ? 0 : countAddingChars + 1;
        }    
    }
}
