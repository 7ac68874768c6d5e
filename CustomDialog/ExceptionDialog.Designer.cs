namespace ElreVan.CustomDialog
{
    partial class ExceptionDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tbExceptionTraceStack = new System.Windows.Forms.TextBox();
            this.btOk = new System.Windows.Forms.Button();
            this.tbExceptionMessage = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tbExceptionTraceStack
            // 
            this.tbExceptionTraceStack.Location = new System.Drawing.Point(12, 102);
            this.tbExceptionTraceStack.Multiline = true;
            this.tbExceptionTraceStack.Name = "";
            this.tbExceptionTraceStack.ReadOnly = true;
            this.tbExceptionTraceStack.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbExceptionTraceStack.Size = new System.Drawing.Size(427, 142);
            this.tbExceptionTraceStack.TabIndex = 1;
            // 
            // btOk
            // 
            this.btOk.Location = new System.Drawing.Point(364, 250);
            this.btOk.Name = "";
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.TabIndex = 2;
            this.btOk.Text = "";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // tbExceptionMessage
            // 
            this.tbExceptionMessage.Location = new System.Drawing.Point(73, 12);
            this.tbExceptionMessage.Multiline = true;
            this.tbExceptionMessage.Name = "";
            this.tbExceptionMessage.ReadOnly = true;
            this.tbExceptionMessage.Size = new System.Drawing.Size(366, 60);
            this.tbExceptionMessage.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(12, 86);
            this.label2.Name = "";
            this.label2.Size = new System.Drawing.Size(77, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::ElreVan.Properties.Resources.application_server_error;
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "";
            this.pictureBox1.Size = new System.Drawing.Size(55, 50);
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // ExceptionDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(451, 278);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbExceptionMessage);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.tbExceptionTraceStack);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox tbExceptionTraceStack;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.TextBox tbExceptionMessage;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
