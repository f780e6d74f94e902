/*
 * Typewriter effect for a UI Text: the label's initial text becomes the content, and the component
 * starts disabled. Enabling it or setting new content raises a flag that the next Update turns
 * into Print, which reveals the text one character at a time. Skip shows the full text at once,
 * and disabling stops printing and blanks the label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace GameKit.UIExtensions
{
    [RequireComponent(typeof(Text))]
    [AddComponentMenu("UI/Extensions/TextPrinter")]
    public class TextPrinter : MonoBehaviour
    {
        /// <summary>
        /// Characters per second; 0 or less shows the text at once. Example: 20 gives a 0.05 s
        /// step, so 40 characters take 2 s.
        /// </summary>
        [SerializeField]
        private int printPerSecond;


        private Text mLabel;
        private bool bPrinting = false;
        private bool bChange = false;

        private string mContent;
        public string content
        {
            get
            {
                return mContent;
            }
            set
            {
                // Null or empty values are ignored. A running print is finished first, so the old
                // text shows in full until the next Update restarts with the new one.
                if (!string.IsNullOrEmpty(value))
                {
                    if (IsPrinting())
                    {
                        Skip();
                    }
                    mContent = value;
                    bChange = true;
                }
            }
        }

        void Awake()
        {
            mLabel = GetComponent<Text>();
            content = mLabel.text;
            enabled = false;
        }

        /// <summary>
        /// Disabling stops the typing and blanks the label, so re-enabling prints it again from the
        /// start.
        /// </summary>
        void OnDisable()
        {
            StopCoroutine("IPrint");
            bPrinting = false;
            mLabel.text = "";
            bChange = false;
        }

        void OnEnable()
        {
            bChange = true;
        }

        void Update()
        {
            if (bChange)
            {
                bChange = false;
                Print();
            }
        }

        public void Print()
        {
            if (printPerSecond > 0)
            {
                // Started by name so that StopCoroutine("IPrint") in Skip and OnDisable can stop
                // it.
                StartCoroutine("IPrint");
            }
            else
            {
                mLabel.text = content;
            }
        }

        public void Skip()
        {
            StopCoroutine("IPrint");
            mLabel.text = content;
            bPrinting = false;
        }

        public bool IsPrinting()
        {
            return bPrinting;
        }

        IEnumerator IPrint()
        {
            bPrinting = true;

            for (int i = 0; i < content.Length; )
            {
                // Shows the first i characters after the increment, so the last step shows the
                // whole text.
                mLabel.text = content.Substring(0, ++i);
                if (printPerSecond > 0)
                {
                    yield return new WaitForSeconds(1.0f / printPerSecond);
                }
                else
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            bPrinting = false;

        }
    }
}
