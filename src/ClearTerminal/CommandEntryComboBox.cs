using System;
using System.Windows.Forms;

namespace ClearTerminal
{
    /// <summary>
    /// The command entry box of the main form. The owner's KeyDown and MouseWheel handlers run
    /// before the combo box's own key and wheel handling, so a handled key or wheel turn does not
    /// also change the selected history item (Mono's ComboBox subscribes its own handlers to
    /// these events and would otherwise act first). MouseWheel handlers always get a
    /// HandledMouseEventArgs, as they do on Windows.
    /// </summary>
    public class CommandEntryComboBox : ComboBox
    {
        private KeyEventHandler keyDownHandlers;
        private MouseEventHandler mouseWheelHandlers;

        /// <summary>
        /// Raised when a key is pressed in the box. Setting Handled or SuppressKeyPress keeps
        /// the combo box from acting on the key.
        /// </summary>
        public new event KeyEventHandler KeyDown
        {
            add { keyDownHandlers += value; }
            remove { keyDownHandlers -= value; }
        }

        /// <summary>
        /// Raised when the wheel turns over the box. The arguments are a HandledMouseEventArgs;
        /// setting Handled keeps the combo box from scrolling its list.
        /// </summary>
        public new event MouseEventHandler MouseWheel
        {
            add { mouseWheelHandlers += value; }
            remove { mouseWheelHandlers -= value; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (keyDownHandlers != null)
            {
                keyDownHandlers(this, e);
            }
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Windows passes a HandledMouseEventArgs (its Handled flag stops the native scroll);
            // Mono passes a plain MouseEventArgs.
            HandledMouseEventArgs args = e as HandledMouseEventArgs;
            if (args == null)
            {
                args = new HandledMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
            }
            if (mouseWheelHandlers != null)
            {
                mouseWheelHandlers(this, args);
            }
            if (!args.Handled)
            {
                base.OnMouseWheel(args);
            }
        }
    }
}
