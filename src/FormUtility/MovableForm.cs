using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormUtility
{
    /// <summary>
    /// Lets the user move a form by dragging its target controls with the left mouse button.
    /// </summary>
    public class MovableForm
    {
        private Form _form;
        private Point _drag_start;

        public MovableForm(Form form)
        {
            this._form = form;
        }

        public void AddTargetControl(Control control)
        {
            control.MouseDown += new MouseEventHandler(this.Target_MouseDown);
            control.MouseMove += new MouseEventHandler(this.Target_MouseMove);
        }

        private void Target_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this._drag_start = e.Location;
            }
        }

        /// <summary>
        /// Moves the form by as much as the mouse moved from where the drag started; the control
        /// moves with the form, so the start point stays under the mouse.
        /// </summary>
        private void Target_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this._form.Location = new Point(
                    this._form.Left + e.X - this._drag_start.X,
                    this._form.Top + e.Y - this._drag_start.Y);
            }
        }
    }
}
