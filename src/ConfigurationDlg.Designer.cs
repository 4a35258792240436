namespace ReviLink2k25n
{
    partial class ConfigurationDlg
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
            this.labelFamilyName = new System.Windows.Forms.Label();
            this.textBoxFamilyName = new System.Windows.Forms.TextBox();
            this.labelElementName = new System.Windows.Forms.Label();
            this.textBoxElementName = new System.Windows.Forms.TextBox();
            this.labelElementCommento = new System.Windows.Forms.Label();
            this.textBoxElementCommento = new System.Windows.Forms.TextBox();
            this.labelCosto = new System.Windows.Forms.Label();
            this.textBoxCosto = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnAnnulla = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelFamilyName
            // 
            this.labelFamilyName.AutoSize = true;
            this.labelFamilyName.Location = new System.Drawing.Point(12, 15);
            this.labelFamilyName.Name = "labelFamilyName";
            this.labelFamilyName.Size = new System.Drawing.Size(150, 13);
            this.labelFamilyName.TabIndex = 0;
            this.labelFamilyName.Text = "Parametro Mosaico del tipo:";
            // 
            // textBoxFamilyName
            // 
            this.textBoxFamilyName.Location = new System.Drawing.Point(220, 12);
            this.textBoxFamilyName.Name = "textBoxFamilyName";
            this.textBoxFamilyName.Size = new System.Drawing.Size(200, 20);
            this.textBoxFamilyName.TabIndex = 1;
            // 
            // labelElementName
            // 
            this.labelElementName.AutoSize = true;
            this.labelElementName.Location = new System.Drawing.Point(12, 43);
            this.labelElementName.Name = "labelElementName";
            this.labelElementName.Size = new System.Drawing.Size(170, 13);
            this.labelElementName.TabIndex = 2;
            this.labelElementName.Text = "Parametro Mosaico dell'elemento:";
            // 
            // textBoxElementName
            // 
            this.textBoxElementName.Location = new System.Drawing.Point(220, 40);
            this.textBoxElementName.Name = "textBoxElementName";
            this.textBoxElementName.Size = new System.Drawing.Size(200, 20);
            this.textBoxElementName.TabIndex = 3;
            // 
            // labelElementCommento
            // 
            this.labelElementCommento.AutoSize = true;
            this.labelElementCommento.Location = new System.Drawing.Point(12, 71);
            this.labelElementCommento.Name = "labelElementCommento";
            this.labelElementCommento.Size = new System.Drawing.Size(180, 13);
            this.labelElementCommento.TabIndex = 4;
            this.labelElementCommento.Text = "Parametro commento dell'elemento:";
            // 
            // textBoxElementCommento
            // 
            this.textBoxElementCommento.Location = new System.Drawing.Point(220, 68);
            this.textBoxElementCommento.Name = "textBoxElementCommento";
            this.textBoxElementCommento.Size = new System.Drawing.Size(200, 20);
            this.textBoxElementCommento.TabIndex = 5;
            // 
            // labelCosto
            // 
            this.labelCosto.AutoSize = true;
            this.labelCosto.Location = new System.Drawing.Point(12, 99);
            this.labelCosto.Name = "labelCosto";
            this.labelCosto.Size = new System.Drawing.Size(160, 13);
            this.labelCosto.TabIndex = 6;
            this.labelCosto.Text = "Parametro costo dell'elemento:";
            // 
            // textBoxCosto
            // 
            this.textBoxCosto.Location = new System.Drawing.Point(220, 96);
            this.textBoxCosto.Name = "textBoxCosto";
            this.textBoxCosto.Size = new System.Drawing.Size(200, 20);
            this.textBoxCosto.TabIndex = 7;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(264, 134);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnAnnulla
            // 
            this.btnAnnulla.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAnnulla.Location = new System.Drawing.Point(345, 134);
            this.btnAnnulla.Name = "btnAnnulla";
            this.btnAnnulla.Size = new System.Drawing.Size(75, 23);
            this.btnAnnulla.TabIndex = 9;
            this.btnAnnulla.Text = "Annulla";
            this.btnAnnulla.UseVisualStyleBackColor = true;
            // 
            // ConfigurationDlg
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnAnnulla;
            this.ClientSize = new System.Drawing.Size(432, 169);
            this.Controls.Add(this.labelFamilyName);
            this.Controls.Add(this.textBoxFamilyName);
            this.Controls.Add(this.labelElementName);
            this.Controls.Add(this.textBoxElementName);
            this.Controls.Add(this.labelElementCommento);
            this.Controls.Add(this.textBoxElementCommento);
            this.Controls.Add(this.labelCosto);
            this.Controls.Add(this.textBoxCosto);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnAnnulla);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigurationDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Opzioni";
            this.Load += new System.EventHandler(this.ConfigurationDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelFamilyName;
        private System.Windows.Forms.TextBox textBoxFamilyName;
        private System.Windows.Forms.Label labelElementName;
        private System.Windows.Forms.TextBox textBoxElementName;
        private System.Windows.Forms.Label labelElementCommento;
        private System.Windows.Forms.TextBox textBoxElementCommento;
        private System.Windows.Forms.Label labelCosto;
        private System.Windows.Forms.TextBox textBoxCosto;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnAnnulla;
    }
}
