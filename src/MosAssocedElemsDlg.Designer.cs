namespace ReviLink2k25n
{
    partial class MosAssocedElemsDlg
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnEliminaDati = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.ListBoxFiltri = new System.Windows.Forms.CheckedListBox();
            this.dataGridElementi = new System.Windows.Forms.DataGridView();
            this.colIdElem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNomeCategoria = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNomeFamiglia = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNomeTipo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNomeIstanza = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colHasArts = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colHasCap = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colHasSic = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colHasMan = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colImagesIstanza = new System.Windows.Forms.DataGridViewImageColumn();
            this.colImagesTipo = new System.Windows.Forms.DataGridViewImageColumn();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxRiepilogo = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridElementi)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 38);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(937, 526);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 5;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.btnOk, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnEliminaDati, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(704, 494);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(230, 29);
            this.tableLayoutPanel2.TabIndex = 3;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(118, 3);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(99, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnEliminaDati
            // 
            this.btnEliminaDati.Location = new System.Drawing.Point(3, 3);
            this.btnEliminaDati.Name = "btnEliminaDati";
            this.btnEliminaDati.Size = new System.Drawing.Size(99, 23);
            this.btnEliminaDati.TabIndex = 2;
            this.btnEliminaDati.Text = "Elimina Dati...";
            this.btnEliminaDati.UseVisualStyleBackColor = true;
            this.btnEliminaDati.Click += new System.EventHandler(this.btnEliminaDatiSelezionati_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.ListBoxFiltri);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dataGridElementi);
            this.splitContainer1.Size = new System.Drawing.Size(931, 485);
            this.splitContainer1.SplitterDistance = 192;
            this.splitContainer1.TabIndex = 4;
            // 
            // ListBoxFiltri
            // 
            this.ListBoxFiltri.CheckOnClick = true;
            this.ListBoxFiltri.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListBoxFiltri.FormattingEnabled = true;
            this.ListBoxFiltri.IntegralHeight = false;
            this.ListBoxFiltri.Items.AddRange(new object[] {
            "Elementi senza dati",
            "Elementi con articoli",
            "Elementi con capitolati",
            "Elementi con sicurezza",
            "Elementi con manutenzione"});
            this.ListBoxFiltri.Location = new System.Drawing.Point(0, 0);
            this.ListBoxFiltri.Name = "ListBoxFiltri";
            this.ListBoxFiltri.Size = new System.Drawing.Size(192, 485);
            this.ListBoxFiltri.TabIndex = 1;
            this.ListBoxFiltri.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ListBoxFiltri_ItemCheck);
            // 
            // dataGridElementi
            // 
            this.dataGridElementi.AllowUserToAddRows = false;
            this.dataGridElementi.AllowUserToDeleteRows = false;
            this.dataGridElementi.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridElementi.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridElementi.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colIdElem,
            this.colNum,
            this.colNomeCategoria,
            this.colNomeFamiglia,
            this.colNomeTipo,
            this.colNomeIstanza,
            this.colHasArts,
            this.colHasCap,
            this.colHasSic,
            this.colHasMan,
            this.colImagesIstanza,
            this.colImagesTipo});
            this.dataGridElementi.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridElementi.Location = new System.Drawing.Point(0, 0);
            this.dataGridElementi.Name = "dataGridElementi";
            this.dataGridElementi.ReadOnly = true;
            this.dataGridElementi.RowHeadersWidth = 20;
            this.dataGridElementi.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridElementi.Size = new System.Drawing.Size(735, 485);
            this.dataGridElementi.TabIndex = 3;
            this.dataGridElementi.SelectionChanged += new System.EventHandler(this.dataGridElementi_SelectionChanged);
            // 
            // colIdElem
            // 
            this.colIdElem.FillWeight = 1F;
            this.colIdElem.HeaderText = "Id";
            this.colIdElem.MinimumWidth = 2;
            this.colIdElem.Name = "colIdElem";
            this.colIdElem.ReadOnly = true;
            this.colIdElem.Visible = false;
            // 
            // colNum
            // 
            this.colNum.FillWeight = 40F;
            this.colNum.HeaderText = "N elem";
            this.colNum.Name = "colNum";
            this.colNum.ReadOnly = true;
            // 
            // colNomeCategoria
            // 
            this.colNomeCategoria.HeaderText = "Categoria";
            this.colNomeCategoria.Name = "colNomeCategoria";
            this.colNomeCategoria.ReadOnly = true;
            // 
            // colNomeFamiglia
            // 
            this.colNomeFamiglia.HeaderText = "Famiglia";
            this.colNomeFamiglia.Name = "colNomeFamiglia";
            this.colNomeFamiglia.ReadOnly = true;
            // 
            // colNomeTipo
            // 
            this.colNomeTipo.HeaderText = "Tipo";
            this.colNomeTipo.Name = "colNomeTipo";
            this.colNomeTipo.ReadOnly = true;
            // 
            // colNomeIstanza
            // 
            this.colNomeIstanza.HeaderText = "Elemento/Istanza";
            this.colNomeIstanza.Name = "colNomeIstanza";
            this.colNomeIstanza.ReadOnly = true;
            // 
            // colHasArts
            // 
            this.colHasArts.HeaderText = "Articoli";
            this.colHasArts.Name = "colHasArts";
            this.colHasArts.ReadOnly = true;
            this.colHasArts.ToolTipText = "Ha articoli associati?";
            this.colHasArts.Visible = false;
            // 
            // colHasCap
            // 
            this.colHasCap.FillWeight = 32.65504F;
            this.colHasCap.HeaderText = "Capitolati";
            this.colHasCap.Name = "colHasCap";
            this.colHasCap.ReadOnly = true;
            this.colHasCap.ToolTipText = "Ha capitolati associati?";
            this.colHasCap.Visible = false;
            // 
            // colHasSic
            // 
            this.colHasSic.FillWeight = 32.65504F;
            this.colHasSic.HeaderText = "Sicurezza";
            this.colHasSic.Name = "colHasSic";
            this.colHasSic.ReadOnly = true;
            this.colHasSic.ToolTipText = "Ha sicurezza associata?";
            this.colHasSic.Visible = false;
            // 
            // colHasMan
            // 
            this.colHasMan.FillWeight = 32.65504F;
            this.colHasMan.HeaderText = "Manutenzione";
            this.colHasMan.Name = "colHasMan";
            this.colHasMan.ReadOnly = true;
            this.colHasMan.ToolTipText = "Ha manutenzione associata?";
            this.colHasMan.Visible = false;
            // 
            // colImagesIstanza
            // 
            this.colImagesIstanza.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.colImagesIstanza.FillWeight = 21.81403F;
            this.colImagesIstanza.HeaderText = "Dati su istanza";
            this.colImagesIstanza.MinimumWidth = 80;
            this.colImagesIstanza.Name = "colImagesIstanza";
            this.colImagesIstanza.ReadOnly = true;
            this.colImagesIstanza.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colImagesIstanza.ToolTipText = "Dati associati all'istanza";
            // 
            // colImagesTipo
            // 
            this.colImagesTipo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.colImagesTipo.HeaderText = "Dati su tipo";
            this.colImagesTipo.MinimumWidth = 80;
            this.colImagesTipo.Name = "colImagesTipo";
            this.colImagesTipo.ReadOnly = true;
            this.colImagesTipo.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colImagesTipo.ToolTipText = "Dati associati al tipo";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(2, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Riepilogo";
            // 
            // comboBoxRiepilogo
            // 
            this.comboBoxRiepilogo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRiepilogo.FormattingEnabled = true;
            this.comboBoxRiepilogo.Items.AddRange(new object[] {
            "Istanze",
            "Tipi"});
            this.comboBoxRiepilogo.Location = new System.Drawing.Point(59, 8);
            this.comboBoxRiepilogo.Name = "comboBoxRiepilogo";
            this.comboBoxRiepilogo.Size = new System.Drawing.Size(93, 21);
            this.comboBoxRiepilogo.TabIndex = 2;
            this.comboBoxRiepilogo.SelectedIndexChanged += new System.EventHandler(this.comboBoxRiepilogo_SelectedIndexChanged);
            // 
            // MosAssocedElemsDlg
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(944, 572);
            this.Controls.Add(this.comboBoxRiepilogo);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MinimumSize = new System.Drawing.Size(543, 255);
            this.Name = "MosAssocedElemsDlg";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Elementi del disegno collegati a Mosaico";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MosAssocedElemsDlg_FormClosed);
            this.Shown += new System.EventHandler(this.MosAssocedElemsDlg_Shown);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridElementi)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.CheckedListBox ListBoxFiltri;
        private System.Windows.Forms.DataGridView dataGridElementi;
        private System.Windows.Forms.Button btnEliminaDati;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxRiepilogo;
        private System.Windows.Forms.DataGridViewTextBoxColumn colIdElem;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNum;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNomeCategoria;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNomeFamiglia;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNomeTipo;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNomeIstanza;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colHasArts;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colHasCap;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colHasSic;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colHasMan;
        private System.Windows.Forms.DataGridViewImageColumn colImagesIstanza;
        private System.Windows.Forms.DataGridViewImageColumn colImagesTipo;
    }
}
