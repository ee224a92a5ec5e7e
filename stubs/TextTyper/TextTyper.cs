// Stand-in for RedBlueGames' TextTyper: types its text into the Text on its own object over the
// engine's clock; Skip() finishes at once; PrintCompleted fires when the whole text stands.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RedBlueGames.Tools.TextTyper
{
    public class TextTyper : MonoBehaviour
    {
        public const float DefaultPrintDelay = 0.02f;
        [SerializeField] private UnityEvent printCompleted = new UnityEvent();
        string fullText = "";
        float delay, elapsed;
        bool typing;

        public UnityEvent PrintCompleted { get { return printCompleted; } }
        public bool IsTyping { get { return typing; } }

        public void TypeText(string text, float printDelay = -1)
        {
            fullText = text ?? "";
            delay = printDelay > 0 ? printDelay : DefaultPrintDelay;
            elapsed = 0;
            typing = true;
            Show(0);
            if (fullText.Length == 0) Finish();
        }

        public void Skip()
        {
            if (typing) Finish();
        }

        void Update()
        {
            if (!typing) return;
            elapsed += Time.deltaTime;
            // Every character here takes the same delay, with no extra pause after punctuation and
            // no rich-text tag handling, both of which the RedBlueGames typer adds.
            int count = (int)(elapsed / delay);
            if (count >= fullText.Length) Finish(); else Show(count);
        }

        void Show(int count)
        {
            Text label = GetComponent<Text>();
            if (label != null) label.text = fullText.Substring(0, count);
        }

        void Finish()
        {
            typing = false;
            Show(fullText.Length);
            printCompleted.Invoke();
        }
    }
}
