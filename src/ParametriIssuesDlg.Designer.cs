namespace ReviLink2k25n
{
    partial class ParametriIssuesDlg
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
            this.labelInfo = new System.Windows.Forms.Label();
            this.labelElemento = new System.Windows.Forms.Label();
            this.labelElementoValue = new System.Windows.Forms.Label();
            this.labelArticolo = new System.Windows.Forms.Label();
            this.labelArticoloValue = new System.Windows.Forms.Label();
            this.labelParametro = new System.Windows.Forms.Label();
            this.labelParametroValue = new System.Windows.Forms.Label();
            this.labelFormule = new System.Windows.Forms.Label();
            this.textBoxFormule = new System.Windows.Forms.TextBox();
            this.labelSostituisci = new System.Windows.Forms.Label();
            this.listBoxParametri = new System.Windows.Forms.ListBox();
            this.btnApplica = new System.Windows.Forms.Button();
            this.btnChiudi = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(12, 9);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(496, 30);
            this.labelInfo.TabIndex = 0;
            this.labelInfo.Text = "Le formule dell'articolo usano un parametro che l'elemento non ha.\r\nScegliere il parametro dell'elemento da usare al suo posto.";
            // 
            // labelElemento
            // 
            this.labelElemento.AutoSize = true;
            this.labelElemento.Location = new System.Drawing.Point(12, 48);
            this.labelElemento.Name = "labelElemento";
            this.labelElemento.Size = new System.Drawing.Size(54, 13);
            this.labelElemento.TabIndex = 1;
            this.labelElemento.Text = "Elemento:";
            // 
            // labelElementoValue
            // 
            this.labelElementoValue.AutoEllipsis = true;
            this.labelElementoValue.Location = new System.Drawing.Point(130, 48);
            this.labelElementoValue.Name = "labelElementoValue";
            this.labelElementoValue.Size = new System.Drawing.Size(378, 15);
            this.labelElementoValue.TabIndex = 2;
            // 
            // labelArticolo
            // 
            this.labelArticolo.AutoSize = true;
            this.labelArticolo.Location = new System.Drawing.Point(12, 72);
            this.labelArticolo.Name = "labelArticolo";
            this.labelArticolo.Size = new System.Drawing.Size(45, 13);
            this.labelArticolo.TabIndex = 3;
            this.labelArticolo.Text = "Articolo:";
            // 
            // labelArticoloValue
            // 
            this.labelArticoloValue.AutoEllipsis = true;
            this.labelArticoloValue.Location = new System.Drawing.Point(130, 72);
            this.labelArticoloValue.Name = "labelArticoloValue";
            this.labelArticoloValue.Size = new System.Drawing.Size(378, 15);
            this.labelArticoloValue.TabIndex = 4;
            // 
            // labelParametro
            // 
            this.labelParametro.AutoSize = true;
            this.labelParametro.Location = new System.Drawing.Point(12, 96);
            this.labelParametro.Name = "labelParametro";
            this.labelParametro.Size = new System.Drawing.Size(106, 13);
            this.labelParametro.TabIndex = 5;
            this.labelParametro.Text = "Parametro mancante:";
            // 
            // labelParametroValue
            // 
            this.labelParametroValue.AutoEllipsis = true;
            this.labelParametroValue.Font = new System.Drawing.Font(System.Windows.Forms.Control.DefaultFont, System.Drawing.FontStyle.Bold);
            this.labelParametroValue.Location = new System.Drawing.Point(130, 96);
            this.labelParametroValue.Name = "labelParametroValue";
            this.labelParametroValue.Size = new System.Drawing.Size(378, 15);
            this.labelParametroValue.TabIndex = 6;
            // 
            // labelFormule
            // 
            this.labelFormule.AutoSize = true;
            this.labelFormule.Location = new System.Drawing.Point(12, 120);
            this.labelFormule.Name = "labelFormule";
            this.labelFormule.Size = new System.Drawing.Size(47, 13);
            this.labelFormule.TabIndex = 7;
            this.labelFormule.Text = "Formule:";
            // 
            // textBoxFormule
            // 
            this.textBoxFormule.Location = new System.Drawing.Point(130, 117);
            this.textBoxFormule.Multiline = true;
            this.textBoxFormule.Name = "textBoxFormule";
            this.textBoxFormule.ReadOnly = true;
            this.textBoxFormule.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxFormule.Size = new System.Drawing.Size(378, 100);
            this.textBoxFormule.TabIndex = 8;
            this.textBoxFormule.TabStop = false;
            this.textBoxFormule.WordWrap = false;
            // 
            // labelSostituisci
            // 
            this.labelSostituisci.AutoSize = true;
            this.labelSostituisci.Location = new System.Drawing.Point(12, 229);
            this.labelSostituisci.Name = "labelSostituisci";
            this.labelSostituisci.Size = new System.Drawing.Size(83, 13);
            this.labelSostituisci.TabIndex = 9;
            this.labelSostituisci.Text = "Sostituisci con:";
            // 
            // listBoxParametri
            // 
            this.listBoxParametri.FormattingEnabled = true;
            this.listBoxParametri.IntegralHeight = false;
            this.listBoxParametri.Location = new System.Drawing.Point(130, 226);
            this.listBoxParametri.Name = "listBoxParametri";
            this.listBoxParametri.Size = new System.Drawing.Size(378, 195);
            this.listBoxParametri.TabIndex = 10;
            // 
            // btnApplica
            // 
            this.btnApplica.Location = new System.Drawing.Point(352, 435);
            this.btnApplica.Name = "btnApplica";
            this.btnApplica.Size = new System.Drawing.Size(75, 23);
            this.btnApplica.TabIndex = 11;
            this.btnApplica.Text = "Applica";
            this.btnApplica.UseVisualStyleBackColor = true;
            this.btnApplica.Click += new System.EventHandler(this.btnApplica_Click);
            // 
            // btnChiudi
            // 
            this.btnChiudi.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnChiudi.Location = new System.Drawing.Point(433, 435);
            this.btnChiudi.Name = "btnChiudi";
            this.btnChiudi.Size = new System.Drawing.Size(75, 23);
            this.btnChiudi.TabIndex = 12;
            this.btnChiudi.Text = "Chiudi";
            this.btnChiudi.UseVisualStyleBackColor = true;
            // 
            // ParametriIssuesDlg
            // 
            this.AcceptButton = this.btnApplica;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnChiudi;
            this.ClientSize = new System.Drawing.Size(520, 470);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.labelElemento);
            this.Controls.Add(this.labelElementoValue);
            this.Controls.Add(this.labelArticolo);
            this.Controls.Add(this.labelArticoloValue);
            this.Controls.Add(this.labelParametro);
            this.Controls.Add(this.labelParametroValue);
            this.Controls.Add(this.labelFormule);
            this.Controls.Add(this.textBoxFormule);
            this.Controls.Add(this.labelSostituisci);
            this.Controls.Add(this.listBoxParametri);
            this.Controls.Add(this.btnApplica);
            this.Controls.Add(this.btnChiudi);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParametriIssuesDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Parametri mancanti nelle formule";
            this.Load += new System.EventHandler(this.ParametriIssuesDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Label labelElemento;
        private System.Windows.Forms.Label labelElementoValue;
        private System.Windows.Forms.Label labelArticolo;
        private System.Windows.Forms.Label labelArticoloValue;
        private System.Windows.Forms.Label labelParametro;
        private System.Windows.Forms.Label labelParametroValue;
        private System.Windows.Forms.Label labelFormule;
        private System.Windows.Forms.TextBox textBoxFormule;
        private System.Windows.Forms.Label labelSostituisci;
        private System.Windows.Forms.ListBox listBoxParametri;
        private System.Windows.Forms.Button btnApplica;
        private System.Windows.Forms.Button btnChiudi;
    }
}
