namespace BattleMeister
{
    partial class MeisterForm
    {
        /* designer components */
        private System.ComponentModel.IContainer components = null;

        /**
         * clean up any resources being used
         **/
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /**
         * designer support: form layout and event wiring
         **/
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(1412, 822);
            this.Name = "MeisterForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "BattleMeister";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MeisterForm_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MeisterForm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MeisterForm_MouseMove);
            this.ResumeLayout(false);
        }
    }
}
