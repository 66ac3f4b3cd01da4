/*
 * ExButton swaps a Button's background image on hover: entering shows OverBackgroundImage and
 * leaving shows NormalBackgroundImage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorlarelInstallLauncherCS
{
    /// <summary>
    /// A button that shows OverBackgroundImage while the mouse is over it and
    /// NormalBackgroundImage otherwise.
    /// </summary>
    public class ExButton : Button
    {
        #region NormalBackgroundImage
        private Image _normal_background_image;
        public Image NormalBackgroundImage
        {
            get { return this._normal_background_image; }
            set { this._normal_background_image = value; }
        }
        #endregion
        #region OverBackgroundImage
        private Image _over_background_image;
        public Image OverBackgroundImage
        {
            get { return this._over_background_image; }
            set { this._over_background_image = value; }
        }
        #endregion

        protected override void OnMouseEnter(EventArgs e)
        {
            // The image is set before the base handler runs, so MouseEnter subscribers already see
            // it; a null OverBackgroundImage removes the background image.
            this.BackgroundImage = this.OverBackgroundImage;
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            // Nothing applies NormalBackgroundImage before the first leave, so until then the
            // button shows whatever BackgroundImage already held.
            this.BackgroundImage = this.NormalBackgroundImage;
            base.OnMouseLeave(e);
        }
    }
}
