/*
 * Shows a modal dialog that previews colour effects, rotation and flipping for one vdImageDef of a
 * drawing, and then commits them. Show stores the document and the image, builds a first preview
 * and opens the form. After that, every control handler rebuilds the preview from a fresh
 * thumbnail of the source image, so the control values are the only editing state that matters.
 * Track bars and numeric boxes work in pairs, and the shared mRaiseEvent flag stops each pair from
 * echoing a change back and forth. Flip and rotate presses fold into one rotate-flip value that
 * the preview, OK and Export all use. OK writes the settings into the image definition itself,
 * while Export applies them to a detached copy and saves that copy to a file.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Drawing;

using MiviTro.Actions;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Utilities;

using MiviTro.Actions;

using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.Dialogs;

namespace MiviTro.Professional.Dialogs
{
    /// <summary>
    /// Edit the effects, rotation and flip of an image definition.
    /// </summary>   
    /// <requirements>Namespace: MiviTro.Professional.Dialogs <br />
    /// Assembly: MiviTro.Professional (in MiviTro.Professional)</requirements>
    /// 
    /// <example> MiviTro.Professional.Dialogs.FrmImageEdit vdFom = new MiviTro.Professional.Dialogs.FrmImageEdit();<br />
    /// vdFom.ShowDialog();</example> 
    /// <seealso cref="MiviTro.Professional.Dialogs">MiviTro.Professional.Dialogs Namespace</seealso>
    /// <seealso cref="MiviTro.Professional.Dialogs.FenberelDialogs">FenberelDialogs Class</seealso> 
    /// 
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust"), UIPermission(SecurityAction.Assert, Window = UIPermissionWindow.AllWindows)] 
    public class FrmImageEdit : System.Windows.Forms.Form
    {
        /// <summary>
        /// A size of -1, -1 means no size has been stored yet.
        /// </summary>
        private static System.Drawing.Size mvdFormSize = new System.Drawing.Size(-1, -1);
        /// <summary>
        /// The document passed to Show. Only butExport_Click uses it, to open the save dialog and
        /// to host the detached copy of the image.
        /// </summary>
        vdDocument mDoc;
        /// <summary>
        /// The image definition being edited. It is the document's own object and not a copy, so
        /// butOk_Click changes the drawing directly. It is null when the form is built without
        /// Show, and then every handler returns at once.
        /// </summary>
        vdImageDef mOriginalImage;
        /// <summary>
        /// The last processed thumbnail, replaced on each GetFinalImage call. It is the input to
        /// GetStretchedThumb and is not the bitmap the picture box shows.
        /// </summary>
        System.Drawing.Bitmap mWorkBitmap;

        /// <summary>
        /// The combined rotate-flip value, recomputed by FixAngleAndSetRotateType after every flip
        /// or rotate press. It keeps its default value until the first such press.
        /// </summary>
        MiviTro.Render.vdRotateFlipTypeEnum mrotatefliptype ;
        /// <summary>
        /// The flip flags are toggled by the flip buttons and are read only by
        /// FixAngleAndSetRotateType.
        /// </summary>
        bool mFliphorizontal;
        bool mflipvertical;
        /// <summary>
        /// The accumulated rotation in degrees. It starts at 0 and is kept as a multiple of 90 in
        /// [0, 360).
        /// </summary>
        double mRotationAngle;

        /// <summary>
        /// When this is false, the ValueChanged handlers of the numeric boxes ignore the change. It
        /// is set to false while a track bar pushes its value into the paired numeric box.
        /// </summary>
        bool mRaiseEvent = true;

        /// <summary>
        /// FrmImageEdit_Load copies these limits into both the track bar and the numeric box of the
        /// brightness and contrast pairs, so changing a limit here changes both controls.
        /// </summary>
        int mBrightnessMaxValue = 150;
        int mBrightnessMinValue = -150;
        int mContrastMaxValue = 90;
        int mContrastMinValue = -90;

        /// <summary>
        /// Holds the tool tip component created in InitializeComponent, so that Dispose can release
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected System.Windows.Forms.PictureBox pictureBox1;
        protected System.Windows.Forms.Button butExit;
        protected System.Windows.Forms.Button butOk;
        protected System.Windows.Forms.CheckBox checkGrayScale;
        protected System.Windows.Forms.Label labBrightness;
        protected System.Windows.Forms.TrackBar trackBrightness;
        protected System.Windows.Forms.Label labContrast;
        protected System.Windows.Forms.TrackBar trackContrast;
        protected System.Windows.Forms.CheckBox checkSepia;
        protected System.Windows.Forms.CheckBox checkInvert;
        protected System.Windows.Forms.GroupBox groupFlip;
        protected System.Windows.Forms.Button butFlipVertical;
        protected System.Windows.Forms.Button butFlipHorizontal;
        protected System.Windows.Forms.GroupBox groupRotate;
        protected System.Windows.Forms.Button butRotate180;
        protected System.Windows.Forms.Button butRotateCounterClockWise;
        protected System.Windows.Forms.Button butRotate90clockwize;
        protected System.Windows.Forms.NumericUpDown numericUpDownBrightness;
        protected System.Windows.Forms.NumericUpDown numericUpDownContrast;
        protected System.Windows.Forms.Button butResetBrightness;
        protected System.Windows.Forms.Button butResetContrast;
        protected System.Windows.Forms.GroupBox groupColors;
        protected System.Windows.Forms.GroupBox groupAdgustments;
        protected System.Windows.Forms.TrackBar trackColorsRed;
        protected System.Windows.Forms.NumericUpDown numericUpDownColorsRed;
        protected System.Windows.Forms.Label labColorsRed;
        protected System.Windows.Forms.NumericUpDown numericUpDownColorsGreen;
        protected System.Windows.Forms.Label labColorsGreen;
        protected System.Windows.Forms.TrackBar trackColorsGreen;
        protected System.Windows.Forms.NumericUpDown numericUpDownColorsBlue;
        protected System.Windows.Forms.Label labColorsBlue;
        protected System.Windows.Forms.TrackBar trackColorsBlue;
        protected System.Windows.Forms.NumericUpDown numericUpDownGammaRed;
        protected System.Windows.Forms.Label labGammaRed;
        protected System.Windows.Forms.TrackBar trackGammaRed;
        protected System.Windows.Forms.NumericUpDown numericUpDownGammaBlue;
        protected System.Windows.Forms.Label labGammaBlue;
        protected System.Windows.Forms.TrackBar trackGammaBlue;
        protected System.Windows.Forms.NumericUpDown numericUpDownGammaGreen;
        protected System.Windows.Forms.Label labGammaGreen;
        protected System.Windows.Forms.TrackBar trackGammaGreen;
        protected System.Windows.Forms.Button butExport;
        protected System.Windows.Forms.SplitContainer splitContainer1;
        protected System.Windows.Forms.ToolTip formToolTip;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public FrmImageEdit()
        {
            // This must come first, because the buttons given images below do not exist until
            // InitializeComponent creates them.
            InitializeComponent();
            butResetContrast.Image = MiviTro.Professional.Resources.ResourcesEx.reset;
            butResetBrightness.Image = MiviTro.Professional.Resources.ResourcesEx.reset;
            butOk.Image = MiviTro.Professional.Resources.ResourcesEx.accept;
            butExit.Image = MiviTro.Professional.Resources.ResourcesEx.cancel;
            butExport.Image = MiviTro.Professional.Resources.ResourcesEx.external;
            
        }

        /// <summary>
        /// Only stores the references. It must run before LoadDialog, since the preview and every
        /// handler read mOriginalImage.
        /// </summary>
        void InitializeExtra(MiviTro.Professional.vdObjects.vdDocument Doc, vdImageDef Image )
        {
            mDoc = Doc;
            mOriginalImage = Image;        
        }

        void LoadDialog()
        {
            // Without an image there is nothing to preview. Every handler below uses the same
            // guard so it does nothing in that case.
            if (mOriginalImage == null) return;

            // The form has not been shown yet, so this preview is built at the picture box's
            // designer size. FrmImageEdit_Resize rebuilds it when the size changes.
            pictureBox1.Image = GetFinalImage();
        }

        private void FrmImageEdit_Load(object sender, EventArgs e)
        {
            // The track bar and numeric ranges are set again here from the fields. This keeps both
            // controls of each pair in step with one source of limits: brightness from -150 to 150
            // and contrast from -90 to 90.
            this.trackBrightness.Maximum = mBrightnessMaxValue;
            this.trackBrightness.Minimum = mBrightnessMinValue;
            this.trackContrast.Maximum = mContrastMaxValue;
            this.trackContrast.Minimum = mContrastMinValue;

            // The designer gives these two numeric boxes no range. Until this point they have the
            // NumericUpDown default of 0 to 100, and a negative value pushed from a track bar
            // would fall outside it.
            this.numericUpDownBrightness.Maximum = mBrightnessMaxValue;
            this.numericUpDownBrightness.Minimum = mBrightnessMinValue;
            this.numericUpDownContrast.Maximum = mContrastMaxValue;
            this.numericUpDownContrast.Minimum = mContrastMinValue;
        }
        /// <summary>
        /// Opens the dialog for one image definition. InitializeExtra and LoadDialog must run
        /// before ShowDialog so the first preview is built from this image. After the dialog
        /// closes, its size is stored in the static vdFormSize, so the last size is shared by every
        /// later instance.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(vdDocument doc, vdImageDef image)
        {
            // The form instance comes from FenberelDialogs.getDialogRes and not from the
            // constructor.
            FrmImageEdit frm = Professional.Dialogs.FenberelDialogs.getDialogRes(typeof(FrmImageEdit), doc) as FrmImageEdit;

            frm.InitializeExtra(doc, image);
            frm.LoadDialog();
            // Runs the modal loop. The size on the next line is read only after the form has
            // closed, so it is the size the user left it at.
            System.Windows.Forms.DialogResult res = Professional.Dialogs.FenberelDialogs.ShowDialog(frm, doc, doc.ActiveActionControl);
            FrmImageEdit.vdFormSize = new Size(frm.Width, frm.Height);
            return res;
        }


        /// <summary>
        /// Scales the source image down to fit inside fittingSize and keeps its aspect ratio. The
        /// smaller of the two ratios wins. Example: a 1000x500 image in a 470x248 box gives a1 =
        /// 0.47 and a2 = 0.496, so a = 0.47 and the thumbnail is 470x235. Any failure returns null,
        /// and the preview is then left empty.
        /// </summary>
        private System.Drawing.Bitmap GetThumbImage(Size fittingSize)
        {           
            // Both the ratio arithmetic and the thumbnail call sit inside the try. Any exception,
            // such as a null Image on the definition, therefore ends in a null return, which
            // GetFinalImage passes on as an empty preview.
            try
            {
                // This is the ratio of box size to source size on each axis. Below 1 it shrinks
                // the image; above 1 it enlarges a source that is smaller than the box.
                double a1 = (double)fittingSize.Width / mOriginalImage.Image.Width;
                double a2 = (double)fittingSize.Height / mOriginalImage.Image.Height;

                double a = Math.Min(a1, a2);

                // The int casts truncate, so the fitting side can come out a pixel short of the
                // box. Example: 500 * 0.47 = 235.
                int h2 = (int)(mOriginalImage.Image.Height * a);
                int w2 = (int)(mOriginalImage.Image.Width * a);
                // GetThumbnailImage returns a new image, so the effects applied later never touch
                // the source bitmap. Its callback arguments are passed as null and IntPtr.Zero.
                System.Drawing.Bitmap workBitmap = mOriginalImage.Image.Image.GetThumbnailImage(w2, h2, null, IntPtr.Zero) as System.Drawing.Bitmap;
                return workBitmap;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Refits an already processed thumbnail to the box and centres it on a dark gray canvas of
        /// exactly fittingSize. This step is needed because a 90 or 270 degree rotation swaps the
        /// width and height. Example: a 470x235 image in a 470x248 box is drawn at a y offset of
        /// (248 - 235) / 2 = 6.
        /// </summary>
        private System.Drawing.Bitmap GetStretchedThumb(System.Drawing.Bitmap thumb, Size fittingSize)
        {
            // Uses the same fitting arithmetic as GetThumbImage, on the processed thumbnail.
            // Example: a 470x235 thumbnail turned 90 degrees becomes 235x470; in a 470x248 box it
            // scales by 248/470, about 0.528, to about 124x248.
            double a1 = (double)fittingSize.Width / thumb.Width;
            double a2 = (double)fittingSize.Height / thumb.Height;

            double a = Math.Min(a1, a2);

            int h2 = (int)(thumb.Height * a);
            int w2 = (int)(thumb.Width * a);
            System.Drawing.Bitmap workBitmap2 = thumb.GetThumbnailImage(w2, h2, null, IntPtr.Zero) as System.Drawing.Bitmap;

            // The canvas always has exactly the box size, whatever the image shape, so the picture
            // box never has to scale it.
            System.Drawing.Bitmap stretchedImage = new System.Drawing.Bitmap(fittingSize.Width, fittingSize.Height);
            Graphics gr = Graphics.FromImage(stretchedImage);
            
            // Fills the whole canvas first, so the margins around a letterboxed image show gray
            // and are not left transparent.
            gr.FillRectangle(new SolidBrush(Color.DarkGray), new Rectangle(0, 0, fittingSize.Width, fittingSize.Height));
            // Integer division centres the image. With an odd margin, the extra pixel ends up on
            // the right or at the bottom.
            gr.DrawImage(workBitmap2, (fittingSize.Width - w2) / 2, (fittingSize.Height - h2) / 2);
            gr.Dispose();
            // Only the intermediate bitmap is released here. The thumb argument belongs to the
            // caller, which keeps it in mWorkBitmap.
            workBitmap2.Dispose();
            
            return stretchedImage;
        }

        /// <summary>
        /// Builds the preview from a fresh thumbnail on every call, so effects never stack up from
        /// one change to the next. Effects run on the small thumbnail and not on the full image, so
        /// the cost depends on the size of the picture box. Returns null when the thumbnail could
        /// not be made.
        /// </summary>
        private System.Drawing.Bitmap GetFinalImage()
        {
            // The numeric boxes are the single source for every setting, and the paired track bars
            // only feed them. The casts to int and double turn the decimal values into the types
            // ApplyEffects takes.
            int brightness = (int)numericUpDownBrightness.Value;
            int contrast = (int)numericUpDownContrast.Value;
            int redcolors = (int)numericUpDownColorsRed.Value;
            int greencolors = (int)numericUpDownColorsGreen.Value;
            int bluecolors = (int)numericUpDownColorsBlue.Value;
            double redgamma = (double)numericUpDownGammaRed.Value;
            double greengamma = (double)numericUpDownGammaGreen.Value;
            double bluegamma = (double)numericUpDownGammaBlue.Value;
            // A new thumbnail is made from the source every time, and the previous mWorkBitmap is
            // simply replaced.
            mWorkBitmap = GetThumbImage(new Size(pictureBox1.Width, pictureBox1.Height));

            // A null result from GetThumbImage leaves the picture box with no image.
            if (mWorkBitmap == null) return null;

            byte[] rawbytes = null;
            // Passes the same eleven setting arguments that butOk_Click and butExport_Click pass
            // to the image definition, so the preview and the committed result use one set of
            // values.
            MiviTro.Render.ImageBind.ApplyEffects(mWorkBitmap, checkGrayScale.Checked, checkSepia.Checked, checkInvert.Checked,
            brightness, contrast, redcolors, greencolors, bluecolors, redgamma, greengamma, bluegamma,
            out rawbytes);

            // Rotation and flip are applied after the effects, which matches the order used in
            // butOk_Click and butExport_Click.
            mWorkBitmap.RotateFlip((System.Drawing.RotateFlipType)mrotatefliptype);

            // Returns a new bitmap of the picture box size, and that bitmap is what the preview
            // shows.
            return GetStretchedThumb(mWorkBitmap, new Size(pictureBox1.Width, pictureBox1.Height));
        }

        /// <summary>
        /// The preview is rebuilt at the new picture box size. The thumbnail is made again from the
        /// source image, so it does not lose detail by scaling an earlier preview.
        /// </summary>
        private void FrmImageEdit_Resize(object sender, EventArgs e)
        {
            // The picture box is anchored on all four sides, so it grows with the form. This
            // handler runs the whole thumbnail, effects and rotate pipeline again on every resize
            // step while the border is dragged.
            if (mOriginalImage == null) return;
            pictureBox1.Image = GetFinalImage();
        }

        /// <summary>
        /// The three effect check boxes only trigger a rebuild. GetFinalImage reads their Checked
        /// state itself.
        /// </summary>
        private void checkGrayScale_CheckedChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            pictureBox1.Image = GetFinalImage();
        }

        private void checkSepia_CheckedChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            pictureBox1.Image = GetFinalImage();
        }

        private void checkInvert_CheckedChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            pictureBox1.Image = GetFinalImage();
        }

        private void checkMirror_CheckedChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            pictureBox1.Image = GetFinalImage();
        }

        private void trackBrightness_ValueChanged(object sender, EventArgs e)
        {
            // This track bar is wired to ValueChanged and not to Scroll, so it also fires when
            // numericUpDownBrightness_ValueChanged or butResetBrightness_Click sets its value in
            // code. In those cases this handler refreshes the preview for them.
            if (mOriginalImage == null) return;
            // Clearing mRaiseEvent stops numericUpDownBrightness_ValueChanged from writing back to
            // the track bar. That write-back would start another round of events.
            mRaiseEvent = false;
            // After FrmImageEdit_Load the numeric range is -150 to 150, the same as the track bar,
            // so the copied value always fits.
            this.numericUpDownBrightness.Value = trackBrightness.Value;
            mRaiseEvent = true;
            pictureBox1.Image = GetFinalImage();
        }

        /// <summary>
        /// Follows the same pattern as trackBrightness_ValueChanged, for the contrast pair with its
        /// range of -90 to 90.
        /// </summary>
        private void trackContrast_ValueChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            mRaiseEvent = false;
            this.numericUpDownContrast.Value = trackContrast.Value;
            mRaiseEvent = true;
            pictureBox1.Image = GetFinalImage();
        }
        
        /// <summary>
        /// Keeps mRotationAngle in the range [0, 360) and turns the angle plus the two flip flags
        /// into one rotate-flip value. A single correction is enough because each step is at most
        /// +180 or -90 from a value already in range. Example: 270 + 180 = 450 becomes 90, and 0 -
        /// 90 becomes 270.
        /// </summary>
        private void FixAngleAndSetRotateType()
        {
            if (mOriginalImage == null) return;

            if (mRotationAngle >= 360)
            {
                mRotationAngle -= 360;
            }
            if (mRotationAngle < 0)
            {
                mRotationAngle += 360;
            }

            // Only the four right angles are matched. Each block returns once mrotatefliptype has
            // been set.
            if (mRotationAngle == 0)
            {
                // Both flags together choose the XY variant, one flag chooses X or Y, and no flag
                // chooses FlipNone. The three blocks below repeat this choice for the other
                // angles.
                if (mFliphorizontal && mflipvertical)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.RotateNoneFlipXY;
                else if (mFliphorizontal)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.RotateNoneFlipX;
                else if (mflipvertical)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.RotateNoneFlipY;
                else
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.RotateNoneFlipNone;

                return;
            }
            
            // Every change to the angle is a multiple of 90 starting from 0, so after normalising,
            // exactly one of the four blocks matches.
            if (mRotationAngle == 90)
            {
                if (mFliphorizontal && mflipvertical)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate90FlipXY;
                else if (mFliphorizontal)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate90FlipX;
                else if (mflipvertical)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate90FlipY;
                else
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate90FlipNone;
                return;
            }

            if (mRotationAngle == 180)
            {
                if (mFliphorizontal && mflipvertical)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate180FlipXY;
                else if (mFliphorizontal)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate180FlipX;
                else if (mflipvertical)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate180FlipY;
                else
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate180FlipNone;
                return;
            }

            if (mRotationAngle == 270)
            {
                if (mFliphorizontal && mflipvertical)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate270FlipXY;
                else if (mFliphorizontal)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate270FlipX;
                else if (mflipvertical)
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate270FlipY;
                else
                    mrotatefliptype = MiviTro.Render.vdRotateFlipTypeEnum.Rotate270FlipNone;
                return;
            }
            
        }
        private void butFlipHorizontal_Click(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            // Each press toggles the flag, so pressing the button twice returns to no flip.
            mFliphorizontal ^= true;
            // The angle is unchanged, so this call only picks a new variant within the current
            // angle's block. It must run before GetFinalImage, which reads mrotatefliptype.
            FixAngleAndSetRotateType();
            pictureBox1.Image = GetFinalImage();            
        }

        private void butFlipVertical_Click(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            // This is the vertical counterpart of the horizontal flip. Two presses return the flag
            // to false.
            mflipvertical ^= true;
            FixAngleAndSetRotateType();
            pictureBox1.Image = GetFinalImage();  
        }

        private void butRotate90clockwize_Click(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            // Example: from 270, a clockwise press gives 360, which FixAngleAndSetRotateType turns
            // into 0.
            mRotationAngle = mRotationAngle +90;
            FixAngleAndSetRotateType();
            pictureBox1.Image = GetFinalImage();  
        }

        private void butRotateCounterClockWise_Click(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            // Example: from 0 this gives -90, which is normalised to 270.
            mRotationAngle = mRotationAngle - 90;
            FixAngleAndSetRotateType();
            pictureBox1.Image = GetFinalImage();
        }

        private void butRotate180_Click(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            // Example: from 180 this gives 360, which becomes 0, while from 90 it gives 270, which
            // is already in range.
            mRotationAngle = mRotationAngle + 180;
            FixAngleAndSetRotateType();
            pictureBox1.Image = GetFinalImage();
        }

        /// <summary>
        /// When the user edits the number, only the track bar is updated. The track bar's
        /// ValueChanged handler then refreshes the preview. When the change comes from the track
        /// bar itself, mRaiseEvent is false and this handler does nothing.
        /// </summary>
        private void numericUpDownBrightness_ValueChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            if (!mRaiseEvent) return;
            // Setting the track bar raises its ValueChanged handler. That handler copies the same
            // value back with mRaiseEvent cleared and then rebuilds the preview.
            trackBrightness.Value = (int)numericUpDownBrightness.Value;
        }

        private void numericUpDownContrast_ValueChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            if (!mRaiseEvent) return;
            // This is the contrast counterpart: trackContrast_ValueChanged does the preview
            // refresh.
            trackContrast.Value = (int)numericUpDownContrast.Value;
        }

        private void butResetBrightness_Click(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            // Setting the value here goes through the numeric and track bar handlers, and those
            // refresh the preview.
            numericUpDownBrightness.Value = 0;
        }

        private void butResetContrast_Click(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            // The change routes through numericUpDownContrast_ValueChanged and
            // trackContrast_ValueChanged, which refresh the preview. Nothing happens if the value
            // is already 0.
            numericUpDownContrast.Value = 0;
        }

        private void numericUpDownColorsRed_ValueChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            if (!mRaiseEvent) return;
            // Unlike the brightness pair, this handler must refresh the preview itself. The colour
            // track bars listen only to Scroll, which WinForms raises for mouse or keyboard moves
            // and not when Value is set in code.
            trackColorsRed.Value = (int)numericUpDownColorsRed.Value;
            pictureBox1.Image = GetFinalImage();
        }

        /// <summary>
        /// The colour and gamma track bars react to Scroll, which is raised by user input. Setting
        /// the numeric box here is shielded by mRaiseEvent.
        /// </summary>
        private void trackColorsRed_Scroll(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            mRaiseEvent = false;
            // The numeric box and the track bar share the range -255 to 255, so the copy always
            // fits.
            numericUpDownColorsRed.Value = trackColorsRed.Value;
            mRaiseEvent = true;
            pictureBox1.Image = GetFinalImage();
        }

        /// <summary>
        /// The green and blue pairs repeat the red pattern exactly, with the same range.
        /// </summary>
        private void trackColorsGreen_Scroll(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            mRaiseEvent = false;
            numericUpDownColorsGreen.Value = trackColorsGreen.Value;
            mRaiseEvent = true;
            pictureBox1.Image = GetFinalImage();
        }

        private void numericUpDownColorsGreen_ValueChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            if (!mRaiseEvent) return;
            // Green counterpart of numericUpDownColorsRed_ValueChanged: it updates the track bar
            // without any Scroll event and then redraws.
            trackColorsGreen.Value = (int)numericUpDownColorsGreen.Value;
            pictureBox1.Image = GetFinalImage();
        }

        private void trackColorsBlue_Scroll(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            mRaiseEvent = false;
            numericUpDownColorsBlue.Value = trackColorsBlue.Value;
            mRaiseEvent = true;
            pictureBox1.Image = GetFinalImage();
        }

        private void numericUpDownColorsBlue_ValueChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            if (!mRaiseEvent) return;
            // Blue counterpart: it updates the track bar without a Scroll event and then redraws.
            trackColorsBlue.Value = (int)numericUpDownColorsBlue.Value;
            pictureBox1.Image = GetFinalImage();
        }

        /// <summary>
        /// Maps a gamma track bar position to its value with the formula 0.2 + position * 0.1.
        /// Position 0 gives 0.2, position 8 gives 1.0 (the designer default) and position 48 gives
        /// 5.0. These values match the Minimum and Maximum of the numeric boxes.
        /// </summary>
        private decimal ScrollToNumericUpDown(int val)
        {
            // With no image, this returns the value for track position 0.
            if (mOriginalImage == null) return 0.2M;
            // Example: position 3 gives 0.2 + 0.3 = 0.5.
            return (decimal)(0.2 + val * 0.1);
        }
        private void trackGammaRed_Scroll(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            mRaiseEvent = false;
            // This uses the same formula as ScrollToNumericUpDown, so the track bar range 0..48
            // covers the numeric range 0.2..5.0.
            numericUpDownGammaRed.Value = (decimal)(0.2 + trackGammaRed.Value * 0.1);
            mRaiseEvent = true;
            pictureBox1.Image = GetFinalImage();
        }

        private void numericUpDownGammaRed_ValueChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            if (!mRaiseEvent) return;
            // This is the inverse of the track bar formula: value * 10 - 2. Example: 1.0 gives 8
            // and 5.0 gives 48.
            trackGammaRed.Value = (int)((double)numericUpDownGammaRed.Value * 10 - 2);
            pictureBox1.Image = GetFinalImage();
        }

        private void trackGammaGreen_Scroll(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            mRaiseEvent = false;
            // Green gamma uses the same position-to-value formula, 0.2 + position * 0.1.
            numericUpDownGammaGreen.Value = (decimal)(0.2 + trackGammaGreen.Value * 0.1);
            mRaiseEvent = true;
            pictureBox1.Image = GetFinalImage();
        }

        private void numericUpDownGammaGreen_ValueChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            if (!mRaiseEvent) return;
            // This is the inverse for green. Example: 2.5 gives 25 - 2 = 23.
            trackGammaGreen.Value = (int)((double)numericUpDownGammaGreen.Value * 10 - 2);
            pictureBox1.Image = GetFinalImage();
        }

        private void trackGammaBlue_Scroll(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            mRaiseEvent = false;
            // Blue gamma uses the same position-to-value formula.
            numericUpDownGammaBlue.Value = (decimal)(0.2 + trackGammaBlue.Value * 0.1);
            mRaiseEvent = true;
            pictureBox1.Image = GetFinalImage();
        }

        private void numericUpDownGammaBlue_ValueChanged(object sender, EventArgs e)
        {
            if (mOriginalImage == null) return;
            if (!mRaiseEvent) return;
            // This is the inverse for blue, mapping 0.2 back to position 0.
            trackGammaBlue.Value = (int)((double)numericUpDownGammaBlue.Value * 10 - 2);
            pictureBox1.Image = GetFinalImage();
        }

        /// <summary>
        /// Commits the dialog's settings to the drawing's image definition itself. The effects are
        /// skipped when every setting is neutral: no check boxes ticked, zero brightness, contrast
        /// and colour, and a gamma of 1.0 for each channel. The rotate-flip value is always
        /// applied, and the dialog then closes with OK.
        /// </summary>
        private void butOk_Click(object sender, EventArgs e)
        {
            // These are read the same way as in GetFinalImage, so OK commits what the preview
            // showed, but on the full-size image instead of a thumbnail.
            int brightness = (int)numericUpDownBrightness.Value;
            int contrast = (int)numericUpDownContrast.Value;
            int redcolors = (int)numericUpDownColorsRed.Value;
            int greencolors = (int)numericUpDownColorsGreen.Value;
            int bluecolors = (int)numericUpDownColorsBlue.Value;
            double redgamma = (double)numericUpDownGammaRed.Value;
            double greengamma = (double)numericUpDownGammaGreen.Value;
            double bluegamma = (double)numericUpDownGammaBlue.Value;

            bool doit =false ;
            // Example: only sepia ticked is enough to set doit. The decimal gamma default of 1.0
            // converts to exactly 1.0 as a double, so untouched gamma boxes compare equal here.
            if (checkGrayScale.Checked || checkSepia.Checked || checkInvert.Checked || brightness != 0 ||
            contrast != 0 || redcolors != 0 || greencolors != 0 || bluecolors != 0 ||
            redgamma != 1.0 || greengamma != 1.0 || bluegamma != 1.0)
                doit = true;

            if (doit)
            {
                // Here the effects run on the image definition itself, which belongs to the
                // drawing.
                mOriginalImage.ApplyEffects(checkGrayScale.Checked, checkSepia.Checked, checkInvert.Checked,
                    brightness, contrast, redcolors, greencolors, bluecolors, redgamma, greengamma, bluegamma);
            }
            // This call is not inside the doit check, so a flip or rotation is committed even when
            // no effect changed.
            mOriginalImage.ApplyRotationFlip(mrotatefliptype);
            // This OK result is what Show returns. butExit closes with Cancel through its designer
            // DialogResult and never reaches this code, so it makes no change.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Writes the adjusted image to a file and leaves mOriginalImage untouched. Nothing happens
        /// when the save dialog returns a null name.
        /// </summary>
        private void butExport_Click(object sender, EventArgs e)
        {
            // The save dialog is opened for the document stored by InitializeExtra.
            vdOpenSaveDialog dlg = new vdOpenSaveDialog(mDoc);
            string filename = "";

            // The returned name is the path passed to Save below.
            string name = dlg.GetSaveImageDialog(this, "", out filename);
            if (name != null)
            {
                int brightness = (int)numericUpDownBrightness.Value;
                int contrast = (int)numericUpDownContrast.Value;
                int redcolors = (int)numericUpDownColorsRed.Value;
                int greencolors = (int)numericUpDownColorsGreen.Value;
                int bluecolors = (int)numericUpDownColorsBlue.Value;
                double redgamma = (double)numericUpDownGammaRed.Value;
                double greengamma = (double)numericUpDownGammaGreen.Value;
                double bluegamma = (double)numericUpDownGammaBlue.Value;

                // Works on a copy of the image definition that is not added to the document.
                // MatchProperties copies the source image into it, and the effects and rotation
                // are then applied to the copy alone.
                vdImageDef idf = new vdImageDef();
                // The copy is tied to the document with SetUnRegisterDocument and is not added to
                // it. It gets document defaults first, and MatchProperties then overwrites them
                // with the source image's properties.
                idf.SetUnRegisterDocument(mDoc);
                idf.setDocumentDefaults();
                idf.MatchProperties(mOriginalImage,mDoc);
                // Unlike butOk_Click, the effects are applied here without the neutral-settings
                // check. The rotate-flip value follows, in the same order as the preview.
                idf.ApplyEffects(checkGrayScale.Checked, checkSepia.Checked, checkInvert.Checked,
                   brightness, contrast, redcolors, greencolors, bluecolors, redgamma, greengamma, bluegamma);
                idf.ApplyRotationFlip(mrotatefliptype);
                // Only the copy is written. The drawing's image definition keeps its state.
                idf.Save(name);   
            }

        } 

        /// <summary>
        /// Set or get the form Size.
        /// </summary>   
        /// <requirements>Namespace: MiviTro.Professional.Dialogs <br />
        /// Assembly: MiviTro.Professional (in MiviTro.Professional)</requirements>
        /// <seealso cref="MiviTro.Professional.Dialogs.FrmImageEdit">FrmImageEdit Μethod</seealso>            
        public static System.Drawing.Size vdFormSize
        {
            // This is shared by every instance, and Show writes it after each dialog closes.
            get { return mvdFormSize; }
            set { mvdFormSize = value; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the tool tip. The child controls are released by base.Dispose as
            // part of disposing the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events. Brightness and contrast track bars use
        /// ValueChanged, while the colour and gamma track bars use Scroll. Colour pairs span -255
        /// to 255. Gamma track bars span 0 to 48 and start at 8, and their numeric boxes span 0.2
        /// to 5.0 with one decimal place and start at 1.0. Every numeric box is ReadOnly, so its
        /// text cannot be typed but the arrows still change it. butExit carries DialogResult.Cancel
        /// and has no Click handler. AcceptButton and CancelButton map Enter and Escape to OK and
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmImageEdit));
            this.checkGrayScale = new System.Windows.Forms.CheckBox();
            this.labBrightness = new System.Windows.Forms.Label();
            this.trackBrightness = new System.Windows.Forms.TrackBar();
            this.labContrast = new System.Windows.Forms.Label();
            this.trackContrast = new System.Windows.Forms.TrackBar();
            this.checkSepia = new System.Windows.Forms.CheckBox();
            this.checkInvert = new System.Windows.Forms.CheckBox();
            this.groupFlip = new System.Windows.Forms.GroupBox();
            this.butFlipVertical = new System.Windows.Forms.Button();
            this.butFlipHorizontal = new System.Windows.Forms.Button();
            this.groupRotate = new System.Windows.Forms.GroupBox();
            this.butRotate180 = new System.Windows.Forms.Button();
            this.butRotateCounterClockWise = new System.Windows.Forms.Button();
            this.butRotate90clockwize = new System.Windows.Forms.Button();
            this.numericUpDownBrightness = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownContrast = new System.Windows.Forms.NumericUpDown();
            this.groupColors = new System.Windows.Forms.GroupBox();
            this.numericUpDownColorsBlue = new System.Windows.Forms.NumericUpDown();
            this.labColorsBlue = new System.Windows.Forms.Label();
            this.trackColorsBlue = new System.Windows.Forms.TrackBar();
            this.numericUpDownColorsGreen = new System.Windows.Forms.NumericUpDown();
            this.labColorsGreen = new System.Windows.Forms.Label();
            this.trackColorsGreen = new System.Windows.Forms.TrackBar();
            this.numericUpDownColorsRed = new System.Windows.Forms.NumericUpDown();
            this.labColorsRed = new System.Windows.Forms.Label();
            this.trackColorsRed = new System.Windows.Forms.TrackBar();
            this.groupAdgustments = new System.Windows.Forms.GroupBox();
            this.numericUpDownGammaBlue = new System.Windows.Forms.NumericUpDown();
            this.labGammaBlue = new System.Windows.Forms.Label();
            this.trackGammaBlue = new System.Windows.Forms.TrackBar();
            this.numericUpDownGammaGreen = new System.Windows.Forms.NumericUpDown();
            this.labGammaGreen = new System.Windows.Forms.Label();
            this.trackGammaGreen = new System.Windows.Forms.TrackBar();
            this.numericUpDownGammaRed = new System.Windows.Forms.NumericUpDown();
            this.labGammaRed = new System.Windows.Forms.Label();
            this.trackGammaRed = new System.Windows.Forms.TrackBar();
            this.butResetContrast = new System.Windows.Forms.Button();
            this.butResetBrightness = new System.Windows.Forms.Button();
            this.butOk = new System.Windows.Forms.Button();
            this.butExit = new System.Windows.Forms.Button();
            this.butExport = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackContrast)).BeginInit();
            this.groupFlip.SuspendLayout();
            this.groupRotate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBrightness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownContrast)).BeginInit();
            this.groupColors.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsRed)).BeginInit();
            this.groupAdgustments.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkGrayScale
            // 
            this.checkGrayScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkGrayScale.AutoSize = true;
            this.checkGrayScale.Location = new System.Drawing.Point(17, 267);
            this.checkGrayScale.Name = "checkGrayScale";
            this.checkGrayScale.Size = new System.Drawing.Size(68, 17);
            this.checkGrayScale.TabIndex = 10;
            this.checkGrayScale.Text = "Graycale";
            this.formToolTip.SetToolTip(this.checkGrayScale, "Apply grayscale effect");
            this.checkGrayScale.UseVisualStyleBackColor = true;
            this.checkGrayScale.CheckedChanged += new System.EventHandler(this.checkGrayScale_CheckedChanged);
            // 
            // labBrightness
            // 
            this.labBrightness.AutoSize = true;
            this.labBrightness.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labBrightness.Location = new System.Drawing.Point(6, 18);
            this.labBrightness.Name = "labBrightness";
            this.labBrightness.Size = new System.Drawing.Size(56, 13);
            this.labBrightness.TabIndex = 5;
            this.labBrightness.Text = "Brightness";
            this.formToolTip.SetToolTip(this.labBrightness, "Brightness of bitmap");
            // 
            // trackBrightness
            // 
            this.trackBrightness.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackBrightness.AutoSize = false;
            this.trackBrightness.Location = new System.Drawing.Point(6, 34);
            this.trackBrightness.Maximum = 150;
            this.trackBrightness.Minimum = -150;
            this.trackBrightness.Name = "trackBrightness";
            this.trackBrightness.Size = new System.Drawing.Size(152, 32);
            this.trackBrightness.TabIndex = 40;
            this.trackBrightness.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.formToolTip.SetToolTip(this.trackBrightness, "Brightness of bitmap");
            this.trackBrightness.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
            // 
            // labContrast
            // 
            this.labContrast.AutoSize = true;
            this.labContrast.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labContrast.Location = new System.Drawing.Point(6, 69);
            this.labContrast.Name = "labContrast";
            this.labContrast.Size = new System.Drawing.Size(46, 13);
            this.labContrast.TabIndex = 8;
            this.labContrast.Text = "Contrast";
            this.formToolTip.SetToolTip(this.labContrast, "Constrast of bitmap");
            // 
            // trackContrast
            // 
            this.trackContrast.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackContrast.AutoSize = false;
            this.trackContrast.Location = new System.Drawing.Point(6, 85);
            this.trackContrast.Maximum = 90;
            this.trackContrast.Minimum = -90;
            this.trackContrast.Name = "trackContrast";
            this.trackContrast.Size = new System.Drawing.Size(152, 32);
            this.trackContrast.TabIndex = 70;
            this.trackContrast.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.formToolTip.SetToolTip(this.trackContrast, "Constrast of bitmap");
            this.trackContrast.ValueChanged += new System.EventHandler(this.trackContrast_ValueChanged);
            // 
            // checkSepia
            // 
            this.checkSepia.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkSepia.AutoSize = true;
            this.checkSepia.Location = new System.Drawing.Point(101, 267);
            this.checkSepia.Name = "checkSepia";
            this.checkSepia.Size = new System.Drawing.Size(53, 17);
            this.checkSepia.TabIndex = 20;
            this.checkSepia.Text = "Sepia";
            this.formToolTip.SetToolTip(this.checkSepia, "Apply sepia effect");
            this.checkSepia.UseVisualStyleBackColor = true;
            this.checkSepia.CheckedChanged += new System.EventHandler(this.checkSepia_CheckedChanged);
            // 
            // checkInvert
            // 
            this.checkInvert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkInvert.AutoSize = true;
            this.checkInvert.Location = new System.Drawing.Point(160, 267);
            this.checkInvert.Name = "checkInvert";
            this.checkInvert.Size = new System.Drawing.Size(85, 17);
            this.checkInvert.TabIndex = 30;
            this.checkInvert.Text = "Invert Colors";
            this.formToolTip.SetToolTip(this.checkInvert, "Invert colors of bitmap");
            this.checkInvert.UseVisualStyleBackColor = true;
            this.checkInvert.CheckedChanged += new System.EventHandler(this.checkInvert_CheckedChanged);
            // 
            // groupFlip
            // 
            this.groupFlip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupFlip.Controls.Add(this.butFlipVertical);
            this.groupFlip.Controls.Add(this.butFlipHorizontal);
            this.groupFlip.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupFlip.Location = new System.Drawing.Point(3, 3);
            this.groupFlip.Name = "groupFlip";
            this.groupFlip.Size = new System.Drawing.Size(69, 44);
            this.groupFlip.TabIndex = 159;
            this.groupFlip.TabStop = false;
            this.groupFlip.Text = "Flip";
            // 
            // butFlipVertical
            // 
            this.butFlipVertical.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "butFlipVertical.Image")));
            this.butFlipVertical.Location = new System.Drawing.Point(37, 15);
            this.butFlipVertical.Name = "butFlipVertical";
            this.butFlipVertical.Size = new System.Drawing.Size(24, 24);
            this.butFlipVertical.TabIndex = 170;
            this.formToolTip.SetToolTip(this.butFlipVertical, "Flip Bitmap vertically");
            this.butFlipVertical.UseVisualStyleBackColor = true;
            this.butFlipVertical.Click += new System.EventHandler(this.butFlipVertical_Click);
            // 
            // butFlipHorizontal
            // 
            this.butFlipHorizontal.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "butFlipHorizontal.Image")));
            this.butFlipHorizontal.Location = new System.Drawing.Point(7, 15);
            this.butFlipHorizontal.Name = "butFlipHorizontal";
            this.butFlipHorizontal.Size = new System.Drawing.Size(24, 24);
            this.butFlipHorizontal.TabIndex = 160;
            this.formToolTip.SetToolTip(this.butFlipHorizontal, "Flip Bitmap horizontally");
            this.butFlipHorizontal.UseVisualStyleBackColor = true;
            this.butFlipHorizontal.Click += new System.EventHandler(this.butFlipHorizontal_Click);
            // 
            // groupRotate
            // 
            this.groupRotate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupRotate.Controls.Add(this.butRotate180);
            this.groupRotate.Controls.Add(this.butRotateCounterClockWise);
            this.groupRotate.Controls.Add(this.butRotate90clockwize);
            this.groupRotate.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupRotate.Location = new System.Drawing.Point(106, 3);
            this.groupRotate.Name = "groupRotate";
            this.groupRotate.Size = new System.Drawing.Size(102, 44);
            this.groupRotate.TabIndex = 179;
            this.groupRotate.TabStop = false;
            this.groupRotate.Text = "Rotate";
            // 
            // butRotate180
            // 
            this.butRotate180.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "butRotate180.Image")));
            this.butRotate180.Location = new System.Drawing.Point(72, 15);
            this.butRotate180.Name = "butRotate180";
            this.butRotate180.Size = new System.Drawing.Size(24, 24);
            this.butRotate180.TabIndex = 200;
            this.formToolTip.SetToolTip(this.butRotate180, "Rotate bitmap 180 degrees");
            this.butRotate180.UseVisualStyleBackColor = true;
            this.butRotate180.Click += new System.EventHandler(this.butRotate180_Click);
            // 
            // butRotateCounterClockWise
            // 
            this.butRotateCounterClockWise.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "butRotateCounterClockWise.Image")));
            this.butRotateCounterClockWise.Location = new System.Drawing.Point(39, 15);
            this.butRotateCounterClockWise.Name = "butRotateCounterClockWise";
            this.butRotateCounterClockWise.Size = new System.Drawing.Size(24, 24);
            this.butRotateCounterClockWise.TabIndex = 190;
            this.formToolTip.SetToolTip(this.butRotateCounterClockWise, "Rotate bitmap 90 degrees counter-clockwise");
            this.butRotateCounterClockWise.UseVisualStyleBackColor = true;
            this.butRotateCounterClockWise.Click += new System.EventHandler(this.butRotateCounterClockWise_Click);
            // 
            // butRotate90clockwize
            // 
            this.butRotate90clockwize.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "butRotate90clockwize.Image")));
            this.butRotate90clockwize.Location = new System.Drawing.Point(6, 15);
            this.butRotate90clockwize.Name = "butRotate90clockwize";
            this.butRotate90clockwize.Size = new System.Drawing.Size(24, 24);
            this.butRotate90clockwize.TabIndex = 180;
            this.formToolTip.SetToolTip(this.butRotate90clockwize, "Rotate bitmap 90 degrees clockwise");
            this.butRotate90clockwize.UseVisualStyleBackColor = true;
            this.butRotate90clockwize.Click += new System.EventHandler(this.butRotate90clockwize_Click);
            // 
            // numericUpDownBrightness
            // 
            this.numericUpDownBrightness.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDownBrightness.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numericUpDownBrightness.Location = new System.Drawing.Point(164, 34);
            this.numericUpDownBrightness.Name = "numericUpDownBrightness";
            this.numericUpDownBrightness.ReadOnly = true;
            this.numericUpDownBrightness.Size = new System.Drawing.Size(42, 20);
            this.numericUpDownBrightness.TabIndex = 50;
            this.formToolTip.SetToolTip(this.numericUpDownBrightness, "Brightness of bitmap");
            this.numericUpDownBrightness.ValueChanged += new System.EventHandler(this.numericUpDownBrightness_ValueChanged);
            // 
            // numericUpDownContrast
            // 
            this.numericUpDownContrast.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDownContrast.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numericUpDownContrast.Location = new System.Drawing.Point(164, 85);
            this.numericUpDownContrast.Name = "numericUpDownContrast";
            this.numericUpDownContrast.ReadOnly = true;
            this.numericUpDownContrast.Size = new System.Drawing.Size(42, 20);
            this.numericUpDownContrast.TabIndex = 80;
            this.formToolTip.SetToolTip(this.numericUpDownContrast, "Constrast of bitmap");
            this.numericUpDownContrast.ValueChanged += new System.EventHandler(this.numericUpDownContrast_ValueChanged);
            // 
            // groupColors
            // 
            this.groupColors.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupColors.Controls.Add(this.numericUpDownColorsBlue);
            this.groupColors.Controls.Add(this.labColorsBlue);
            this.groupColors.Controls.Add(this.trackColorsBlue);
            this.groupColors.Controls.Add(this.numericUpDownColorsGreen);
            this.groupColors.Controls.Add(this.labColorsGreen);
            this.groupColors.Controls.Add(this.trackColorsGreen);
            this.groupColors.Controls.Add(this.numericUpDownColorsRed);
            this.groupColors.Controls.Add(this.labColorsRed);
            this.groupColors.Controls.Add(this.trackColorsRed);
            this.groupColors.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupColors.Location = new System.Drawing.Point(3, 50);
            this.groupColors.Name = "groupColors";
            this.groupColors.Size = new System.Drawing.Size(205, 144);
            this.groupColors.TabIndex = 209;
            this.groupColors.TabStop = false;
            this.groupColors.Text = "Colors";
            // 
            // numericUpDownColorsBlue
            // 
            this.numericUpDownColorsBlue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDownColorsBlue.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numericUpDownColorsBlue.Location = new System.Drawing.Point(158, 118);
            this.numericUpDownColorsBlue.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownColorsBlue.Minimum = new decimal(new int[] {
            255,
            0,
            0,
            -2147483648});
            this.numericUpDownColorsBlue.Name = "numericUpDownColorsBlue";
            this.numericUpDownColorsBlue.ReadOnly = true;
            this.numericUpDownColorsBlue.Size = new System.Drawing.Size(41, 20);
            this.numericUpDownColorsBlue.TabIndex = 260;
            this.formToolTip.SetToolTip(this.numericUpDownColorsBlue, "Addition of blue color to bitmap");
            this.numericUpDownColorsBlue.ValueChanged += new System.EventHandler(this.numericUpDownColorsBlue_ValueChanged);
            // 
            // labColorsBlue
            // 
            this.labColorsBlue.AutoSize = true;
            this.labColorsBlue.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labColorsBlue.Location = new System.Drawing.Point(6, 102);
            this.labColorsBlue.Name = "labColorsBlue";
            this.labColorsBlue.Size = new System.Drawing.Size(28, 13);
            this.labColorsBlue.TabIndex = 33;
            this.labColorsBlue.Text = "Blue";
            this.formToolTip.SetToolTip(this.labColorsBlue, "Addition of blue color to bitmap");
            // 
            // trackColorsBlue
            // 
            this.trackColorsBlue.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackColorsBlue.AutoSize = false;
            this.trackColorsBlue.Location = new System.Drawing.Point(6, 118);
            this.trackColorsBlue.Maximum = 255;
            this.trackColorsBlue.Minimum = -255;
            this.trackColorsBlue.Name = "trackColorsBlue";
            this.trackColorsBlue.Size = new System.Drawing.Size(146, 20);
            this.trackColorsBlue.TabIndex = 250;
            this.trackColorsBlue.TickStyle = System.Windows.Forms.TickStyle.None;
            this.formToolTip.SetToolTip(this.trackColorsBlue, "Addition of blue color to bitmap");
            this.trackColorsBlue.Scroll += new System.EventHandler(this.trackColorsBlue_Scroll);
            // 
            // numericUpDownColorsGreen
            // 
            this.numericUpDownColorsGreen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDownColorsGreen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numericUpDownColorsGreen.Location = new System.Drawing.Point(158, 79);
            this.numericUpDownColorsGreen.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownColorsGreen.Minimum = new decimal(new int[] {
            255,
            0,
            0,
            -2147483648});
            this.numericUpDownColorsGreen.Name = "numericUpDownColorsGreen";
            this.numericUpDownColorsGreen.ReadOnly = true;
            this.numericUpDownColorsGreen.Size = new System.Drawing.Size(41, 20);
            this.numericUpDownColorsGreen.TabIndex = 240;
            this.formToolTip.SetToolTip(this.numericUpDownColorsGreen, "Addition of green color to bitmap");
            this.numericUpDownColorsGreen.ValueChanged += new System.EventHandler(this.numericUpDownColorsGreen_ValueChanged);
            // 
            // labColorsGreen
            // 
            this.labColorsGreen.AutoSize = true;
            this.labColorsGreen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labColorsGreen.Location = new System.Drawing.Point(6, 63);
            this.labColorsGreen.Name = "labColorsGreen";
            this.labColorsGreen.Size = new System.Drawing.Size(36, 13);
            this.labColorsGreen.TabIndex = 30;
            this.labColorsGreen.Text = "Green";
            this.formToolTip.SetToolTip(this.labColorsGreen, "Addition of green color to bitmap");
            // 
            // trackColorsGreen
            // 
            this.trackColorsGreen.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackColorsGreen.AutoSize = false;
            this.trackColorsGreen.Location = new System.Drawing.Point(6, 79);
            this.trackColorsGreen.Maximum = 255;
            this.trackColorsGreen.Minimum = -255;
            this.trackColorsGreen.Name = "trackColorsGreen";
            this.trackColorsGreen.Size = new System.Drawing.Size(146, 20);
            this.trackColorsGreen.TabIndex = 230;
            this.trackColorsGreen.TickStyle = System.Windows.Forms.TickStyle.None;
            this.formToolTip.SetToolTip(this.trackColorsGreen, "Addition of green color to bitmap");
            this.trackColorsGreen.Scroll += new System.EventHandler(this.trackColorsGreen_Scroll);
            // 
            // numericUpDownColorsRed
            // 
            this.numericUpDownColorsRed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDownColorsRed.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numericUpDownColorsRed.Location = new System.Drawing.Point(158, 39);
            this.numericUpDownColorsRed.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownColorsRed.Minimum = new decimal(new int[] {
            255,
            0,
            0,
            -2147483648});
            this.numericUpDownColorsRed.Name = "numericUpDownColorsRed";
            this.numericUpDownColorsRed.ReadOnly = true;
            this.numericUpDownColorsRed.Size = new System.Drawing.Size(41, 20);
            this.numericUpDownColorsRed.TabIndex = 220;
            this.formToolTip.SetToolTip(this.numericUpDownColorsRed, "Addition of red color to bitmap");
            this.numericUpDownColorsRed.ValueChanged += new System.EventHandler(this.numericUpDownColorsRed_ValueChanged);
            // 
            // labColorsRed
            // 
            this.labColorsRed.AutoSize = true;
            this.labColorsRed.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labColorsRed.Location = new System.Drawing.Point(6, 24);
            this.labColorsRed.Name = "labColorsRed";
            this.labColorsRed.Size = new System.Drawing.Size(27, 13);
            this.labColorsRed.TabIndex = 27;
            this.labColorsRed.Text = "Red";
            this.formToolTip.SetToolTip(this.labColorsRed, "Addition of red color to bitmap");
            // 
            // trackColorsRed
            // 
            this.trackColorsRed.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackColorsRed.AutoSize = false;
            this.trackColorsRed.Location = new System.Drawing.Point(6, 40);
            this.trackColorsRed.Maximum = 255;
            this.trackColorsRed.Minimum = -255;
            this.trackColorsRed.Name = "trackColorsRed";
            this.trackColorsRed.Size = new System.Drawing.Size(146, 20);
            this.trackColorsRed.TabIndex = 210;
            this.trackColorsRed.TickStyle = System.Windows.Forms.TickStyle.None;
            this.formToolTip.SetToolTip(this.trackColorsRed, "Addition of red color to bitmap");
            this.trackColorsRed.Scroll += new System.EventHandler(this.trackColorsRed_Scroll);
            // 
            // groupAdgustments
            // 
            this.groupAdgustments.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupAdgustments.Controls.Add(this.numericUpDownGammaBlue);
            this.groupAdgustments.Controls.Add(this.labGammaBlue);
            this.groupAdgustments.Controls.Add(this.trackGammaBlue);
            this.groupAdgustments.Controls.Add(this.numericUpDownGammaGreen);
            this.groupAdgustments.Controls.Add(this.labGammaGreen);
            this.groupAdgustments.Controls.Add(this.trackGammaGreen);
            this.groupAdgustments.Controls.Add(this.numericUpDownGammaRed);
            this.groupAdgustments.Controls.Add(this.labGammaRed);
            this.groupAdgustments.Controls.Add(this.trackGammaRed);
            this.groupAdgustments.Controls.Add(this.labBrightness);
            this.groupAdgustments.Controls.Add(this.trackBrightness);
            this.groupAdgustments.Controls.Add(this.butResetContrast);
            this.groupAdgustments.Controls.Add(this.trackContrast);
            this.groupAdgustments.Controls.Add(this.butResetBrightness);
            this.groupAdgustments.Controls.Add(this.labContrast);
            this.groupAdgustments.Controls.Add(this.numericUpDownContrast);
            this.groupAdgustments.Controls.Add(this.numericUpDownBrightness);
            this.groupAdgustments.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupAdgustments.Location = new System.Drawing.Point(7, 3);
            this.groupAdgustments.Name = "groupAdgustments";
            this.groupAdgustments.Size = new System.Drawing.Size(238, 235);
            this.groupAdgustments.TabIndex = 39;
            this.groupAdgustments.TabStop = false;
            this.groupAdgustments.Text = "Adjustments";
            // 
            // numericUpDownGammaBlue
            // 
            this.numericUpDownGammaBlue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDownGammaBlue.DecimalPlaces = 1;
            this.numericUpDownGammaBlue.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numericUpDownGammaBlue.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDownGammaBlue.Location = new System.Drawing.Point(191, 208);
            this.numericUpDownGammaBlue.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            65536});
            this.numericUpDownGammaBlue.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            65536});
            this.numericUpDownGammaBlue.Name = "numericUpDownGammaBlue";
            this.numericUpDownGammaBlue.ReadOnly = true;
            this.numericUpDownGammaBlue.Size = new System.Drawing.Size(41, 20);
            this.numericUpDownGammaBlue.TabIndex = 150;
            this.formToolTip.SetToolTip(this.numericUpDownGammaBlue, "Gamma blue value");
            this.numericUpDownGammaBlue.Value = new decimal(new int[] {
            10,
            0,
            0,
            65536});
            this.numericUpDownGammaBlue.ValueChanged += new System.EventHandler(this.numericUpDownGammaBlue_ValueChanged);
            // 
            // labGammaBlue
            // 
            this.labGammaBlue.AutoSize = true;
            this.labGammaBlue.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labGammaBlue.Location = new System.Drawing.Point(6, 194);
            this.labGammaBlue.Name = "labGammaBlue";
            this.labGammaBlue.Size = new System.Drawing.Size(67, 13);
            this.labGammaBlue.TabIndex = 36;
            this.labGammaBlue.Text = "Gamma Blue";
            this.formToolTip.SetToolTip(this.labGammaBlue, "Gamma blue value");
            // 
            // trackGammaBlue
            // 
            this.trackGammaBlue.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackGammaBlue.AutoSize = false;
            this.trackGammaBlue.Location = new System.Drawing.Point(6, 209);
            this.trackGammaBlue.Maximum = 48;
            this.trackGammaBlue.Name = "trackGammaBlue";
            this.trackGammaBlue.Size = new System.Drawing.Size(183, 20);
            this.trackGammaBlue.TabIndex = 140;
            this.trackGammaBlue.TickStyle = System.Windows.Forms.TickStyle.None;
            this.formToolTip.SetToolTip(this.trackGammaBlue, "Gamma blue value");
            this.trackGammaBlue.Value = 8;
            this.trackGammaBlue.Scroll += new System.EventHandler(this.trackGammaBlue_Scroll);
            // 
            // numericUpDownGammaGreen
            // 
            this.numericUpDownGammaGreen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDownGammaGreen.DecimalPlaces = 1;
            this.numericUpDownGammaGreen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numericUpDownGammaGreen.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDownGammaGreen.Location = new System.Drawing.Point(191, 170);
            this.numericUpDownGammaGreen.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            65536});
            this.numericUpDownGammaGreen.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            65536});
            this.numericUpDownGammaGreen.Name = "numericUpDownGammaGreen";
            this.numericUpDownGammaGreen.ReadOnly = true;
            this.numericUpDownGammaGreen.Size = new System.Drawing.Size(41, 20);
            this.numericUpDownGammaGreen.TabIndex = 130;
            this.formToolTip.SetToolTip(this.numericUpDownGammaGreen, "Gamma green value");
            this.numericUpDownGammaGreen.Value = new decimal(new int[] {
            10,
            0,
            0,
            65536});
            this.numericUpDownGammaGreen.ValueChanged += new System.EventHandler(this.numericUpDownGammaGreen_ValueChanged);
            // 
            // labGammaGreen
            // 
            this.labGammaGreen.AutoSize = true;
            this.labGammaGreen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labGammaGreen.Location = new System.Drawing.Point(6, 157);
            this.labGammaGreen.Name = "labGammaGreen";
            this.labGammaGreen.Size = new System.Drawing.Size(75, 13);
            this.labGammaGreen.TabIndex = 33;
            this.labGammaGreen.Text = "Gamma Green";
            this.formToolTip.SetToolTip(this.labGammaGreen, "Gamma green value");
            // 
            // trackGammaGreen
            // 
            this.trackGammaGreen.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackGammaGreen.AutoSize = false;
            this.trackGammaGreen.Location = new System.Drawing.Point(6, 172);
            this.trackGammaGreen.Maximum = 48;
            this.trackGammaGreen.Name = "trackGammaGreen";
            this.trackGammaGreen.Size = new System.Drawing.Size(183, 20);
            this.trackGammaGreen.TabIndex = 120;
            this.trackGammaGreen.TickStyle = System.Windows.Forms.TickStyle.None;
            this.formToolTip.SetToolTip(this.trackGammaGreen, "Gamma green value");
            this.trackGammaGreen.Value = 8;
            this.trackGammaGreen.Scroll += new System.EventHandler(this.trackGammaGreen_Scroll);
            // 
            // numericUpDownGammaRed
            // 
            this.numericUpDownGammaRed.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.numericUpDownGammaRed.DecimalPlaces = 1;
            this.numericUpDownGammaRed.ForeColor = System.Drawing.SystemColors.ControlText;
            this.numericUpDownGammaRed.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDownGammaRed.Location = new System.Drawing.Point(191, 132);
            this.numericUpDownGammaRed.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            65536});
            this.numericUpDownGammaRed.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            65536});
            this.numericUpDownGammaRed.Name = "numericUpDownGammaRed";
            this.numericUpDownGammaRed.ReadOnly = true;
            this.numericUpDownGammaRed.Size = new System.Drawing.Size(41, 20);
            this.numericUpDownGammaRed.TabIndex = 110;
            this.formToolTip.SetToolTip(this.numericUpDownGammaRed, "Gamma red value");
            this.numericUpDownGammaRed.Value = new decimal(new int[] {
            10,
            0,
            0,
            65536});
            this.numericUpDownGammaRed.ValueChanged += new System.EventHandler(this.numericUpDownGammaRed_ValueChanged);
            // 
            // labGammaRed
            // 
            this.labGammaRed.AutoSize = true;
            this.labGammaRed.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labGammaRed.Location = new System.Drawing.Point(6, 120);
            this.labGammaRed.Name = "labGammaRed";
            this.labGammaRed.Size = new System.Drawing.Size(66, 13);
            this.labGammaRed.TabIndex = 30;
            this.labGammaRed.Text = "Gamma Red";
            this.formToolTip.SetToolTip(this.labGammaRed, "Gamma red value");
            // 
            // trackGammaRed
            // 
            this.trackGammaRed.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trackGammaRed.AutoSize = false;
            this.trackGammaRed.Location = new System.Drawing.Point(6, 135);
            this.trackGammaRed.Maximum = 48;
            this.trackGammaRed.Name = "trackGammaRed";
            this.trackGammaRed.Size = new System.Drawing.Size(183, 20);
            this.trackGammaRed.TabIndex = 100;
            this.trackGammaRed.TickStyle = System.Windows.Forms.TickStyle.None;
            this.formToolTip.SetToolTip(this.trackGammaRed, "Gamma red value");
            this.trackGammaRed.Value = 8;
            this.trackGammaRed.Scroll += new System.EventHandler(this.trackGammaRed_Scroll);
            // 
            // butResetContrast
            // 
            this.butResetContrast.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butResetContrast.AutoSize = true;
            this.butResetContrast.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butResetContrast.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.butResetContrast.Location = new System.Drawing.Point(210, 84);
            this.butResetContrast.Name = "butResetContrast";
            this.butResetContrast.Size = new System.Drawing.Size(22, 22);
            this.butResetContrast.TabIndex = 90;
            this.formToolTip.SetToolTip(this.butResetContrast, "Reset contrast to initial value");
            this.butResetContrast.UseVisualStyleBackColor = true;
            this.butResetContrast.Click += new System.EventHandler(this.butResetContrast_Click);
            // 
            // butResetBrightness
            // 
            this.butResetBrightness.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butResetBrightness.AutoSize = true;
            this.butResetBrightness.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butResetBrightness.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.butResetBrightness.Location = new System.Drawing.Point(210, 33);
            this.butResetBrightness.Name = "butResetBrightness";
            this.butResetBrightness.Size = new System.Drawing.Size(22, 22);
            this.butResetBrightness.TabIndex = 60;
            this.formToolTip.SetToolTip(this.butResetBrightness, "Reset brightness to initial value");
            this.butResetBrightness.UseVisualStyleBackColor = true;
            this.butResetBrightness.Click += new System.EventHandler(this.butResetBrightness_Click);
            // 
            // butOk
            // 
            this.butOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butOk.Location = new System.Drawing.Point(56, 213);
            this.butOk.Name = "butOk";
            this.butOk.Size = new System.Drawing.Size(70, 25);
            this.butOk.TabIndex = 270;
            this.butOk.Text = "OK";
            this.formToolTip.SetToolTip(this.butOk, "Keep changes and exit dialog");
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new System.EventHandler(this.butOk_Click);
            // 
            // butExit
            // 
            this.butExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butExit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butExit.Location = new System.Drawing.Point(132, 213);
            this.butExit.Name = "butExit";
            this.butExit.Size = new System.Drawing.Size(70, 25);
            this.butExit.TabIndex = 280;
            this.butExit.Text = "Cancel";
            this.butExit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butExit, "Cancel changes and exit dialog");
            this.butExit.UseVisualStyleBackColor = true;
            // 
            // butExport
            // 
            this.butExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butExport.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butExport.Location = new System.Drawing.Point(369, 261);
            this.butExport.Name = "butExport";
            this.butExport.Size = new System.Drawing.Size(102, 23);
            this.butExport.TabIndex = 35;
            this.butExport.Text = "Export Image";
            this.butExport.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butExport, "Export current image to file");
            this.butExport.UseVisualStyleBackColor = true;
            this.butExport.Click += new System.EventHandler(this.butExport_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Location = new System.Drawing.Point(10, 9);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(470, 248);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(10, 291);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupAdgustments);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupFlip);
            this.splitContainer1.Panel2.Controls.Add(this.groupRotate);
            this.splitContainer1.Panel2.Controls.Add(this.groupColors);
            this.splitContainer1.Panel2.Controls.Add(this.butExit);
            this.splitContainer1.Panel2.Controls.Add(this.butOk);
            this.splitContainer1.Size = new System.Drawing.Size(470, 247);
            this.splitContainer1.SplitterDistance = 255;
            this.splitContainer1.TabIndex = 281;
            // 
            // FrmImageEdit
            // 
            this.AcceptButton = this.butOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butExit;
            this.ClientSize = new System.Drawing.Size(490, 549);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.butExport);
            this.Controls.Add(this.checkInvert);
            this.Controls.Add(this.checkSepia);
            this.Controls.Add(this.checkGrayScale);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(506, 587);
            this.Name = "FrmImageEdit";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Image";
            this.Load += new System.EventHandler(this.FrmImageEdit_Load);
            this.Resize += new System.EventHandler(this.FrmImageEdit_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackContrast)).EndInit();
            this.groupFlip.ResumeLayout(false);
            this.groupRotate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBrightness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownContrast)).EndInit();
            this.groupColors.ResumeLayout(false);
            this.groupColors.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsRed)).EndInit();
            this.groupAdgustments.ResumeLayout(false);
            this.groupAdgustments.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
