// Stands in for Android's Android.Widget: text boxes, buttons, radio buttons and toasts, shown as text.
using System;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class LinearLayout : ViewGroup
    {
    }

    public class RadioGroup : LinearLayout
    {
    }

    public class TextView : View
    {
        public string Text { get; set; }

        public override string ToString() => IdName + " \"" + Text + "\"";
    }

    public class EditText : TextView
    {
        public override string ToString() => IdName + " [" + Text + "]";
    }

    public class Button : TextView
    {
        public override string ToString() => IdName + " <" + Text + ">";
    }

    public class RadioButton : Button
    {
        private bool _checked;

        public bool Checked
        {
            get => _checked;
            set
            {
                _checked = value;
                if (value && Parent is RadioGroup group)
                {
                    foreach (var other in group.Children.OfType<RadioButton>().Where(b => b != this))
                    {
                        other._checked = false;
                    }
                }
            }
        }

        public override bool PerformClick()
        {
            Checked = true;
            return base.PerformClick();
        }

        public override string ToString() => IdName + (Checked ? " (x) " : " ( ) ") + Text;
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Context and duration are ignored here, and Show only prints the text; Android's Toast
        /// draws the message on screen for the short or long duration.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            Console.WriteLine("toast: " + _text);
        }
    }
}
