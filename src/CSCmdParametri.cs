using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ReviLink2k25n
{
    /// <summary>
    /// Comando Revit "Parametri Mosaico": definizione dei parametri Mosaico del progetto
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    class CSCmdParametri : IExternalCommand, IExternalCommandAvailability
    {
        #region IExternalCommand Members
        /// <summary>
        /// Esecuzione comando
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                CSGlobals.UIRevitApp = commandData.Application;
                CSGlobals.RevitApp = CSGlobals.UIRevitApp.Application;
                CSGlobals.UIRevitDoc = commandData.Application.ActiveUIDocument;

                Document doc = CSGlobals.ActiveDocument;
                if (doc == null)
                {
                    message = "Nessun documento corrente";
                    return Result.Failed;
                }

                string strMsg = "";
                CSMosaicoProjectData data = CSMosaicoProjectDataSerializer.GetMosaicoProjectData(ref strMsg);
                // CreateMosaicoParameters returns a new copy on each call: one is edited, the other
                // keeps the parameters as they were, to know which bindings must go.
                MosaicoParameters mpars = data.CreateMosaicoParameters();
                MosaicoParameters oldMpars = data.CreateMosaicoParameters();

                // The rule dialog and CheckRules read the tables LoadTypes fills.
                ParametroMosaicoDlg.LoadTypes();
                using (ParametriMosaicoListDlg dlg = new ParametriMosaicoListDlg(mpars))
                {
                    if (dlg.ShowDialog() != DialogResult.OK)
                        return Result.Cancelled;
                }

                // SetMosaicoProjectData opens its own transaction, so it runs with none open.
                data.SetMosaicoParameters(mpars);
                CSMosaicoProjectDataSerializer.SetMosaicoProjectData(data);

                Transaction t = new Transaction(doc, "CSCmdParametri");
                t.Start();
                foreach (MosaicoParameter oldMpar in oldMpars.Parameters.Where(item => item.IsProjectParameter))
                {
                    // A parameter removed, renamed or no longer marked loses its project parameter.
                    if (!mpars.Parameters.Any(item => item.IsProjectParameter && item.Name == oldMpar.Name))
                        CSGlobals.RL.RawEraseProjectParameter(MosaicoParameter.GetProjectParameterName(true, oldMpar.Name), SpecTypeId.String.Text);
                }
                foreach (MosaicoParameter mpar in mpars.Parameters.Where(item => item.IsProjectParameter))
                {
                    CategorySet cats = CSGlobals.UIControlledApp.ControlledApplication.Create.NewCategorySet();
                    bool anyCat = false;
                    foreach (string catId in mpar.ApplicableCategoryIds(doc))
                    {
                        // Only categories that accept bound parameters can take the binding, as in
                        // AddCustomParameters.
                        Category cat = Category.GetCategory(doc, new ElementId(Int32.Parse(catId)));
                        if (cat.AllowsBoundParameters)
                            anyCat |= cats.Insert(cat);
                    }
                    // A binding needs at least one category. A parameter still bound is left as it
                    // is by RawCreateProjectParameter.
                    if (anyCat)
                        CSGlobals.RL.RawCreateProjectParameter(MosaicoParameter.GetProjectParameterName(true, mpar.Name), SpecTypeId.String.Text, true, cats, GroupTypeId.Data, true, false, "Il parametro riporta il valore calcolato dalle regole del parametro Mosaico.");
                }
                t.Commit();

                // The values go in a second transaction, once the new bindings are committed.
                t = new Transaction(doc, "UpdateMosaicoProjectParameters");
                t.Start();
                foreach (Element elem in new FilteredElementCollector(doc).WhereElementIsNotElementType().ToElements())
                    UpdateMosaicoProjectParametersValue(elem.Id, doc, mpars);
                t.Commit();

                // The document cache holds the Mosaico parameters read when it was built, so it is
                // built again with the new ones.
                CSGlobals.RL._Cache.RemoveCacheDoc(doc);
                CSGlobals.RL._Cache.GetOrCreateCachedDoc(doc);
            }
            catch (Exception e)
            {
                message = e.Message;
                return Result.Failed;
            }
            return Result.Succeeded;
        }
        #endregion

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (!CSCmdInit.IsInitialized())
                return false;
            return true;
        }

        /// <summary>
        /// Aggiorna i parametri di progetto Mosaico dell'elemento con i valori calcolati dalle regole.
        /// Runs inside the caller's transaction, with the Mosaico parameters held by the document
        /// cache.
        /// </summary>
        public static void UpdateMosaicoProjectParametersValue(ElementId elemId, Document doc)
        {
            CSCache.CSDocCache cachedDoc = CSGlobals.RL._Cache.GetOrCreateCachedDoc(doc);
            if (cachedDoc == null)
                return;
            UpdateMosaicoProjectParametersValue(elemId, doc, cachedDoc.MosaicoParameters);
        }

        private static void UpdateMosaicoProjectParametersValue(ElementId elemId, Document doc, MosaicoParameters mpars)
        {
            // The id of an element deleted since it was queued resolves to nothing.
            Element elem = doc.GetElement(elemId);
            if (elem == null)
                return;

            foreach (MosaicoParameter mpar in mpars.Parameters.Where(item => item.IsProjectParameter))
            {
                string value;
                if (!mpar.CalculateValue(elem, out value))
                    continue;

                // Only a changed value is written: each write marks the element as modified again,
                // and the next idle pass must find nothing left to change. An unset parameter reads
                // as null and counts as "".
                Parameter par;
                if (CSGlobals.GetElemParameter(elem, MosaicoParameter.GetProjectParameterName(true, mpar.Name), out par)
                    && !par.IsReadOnly && (par.AsString() ?? "") != value)
                    par.Set(value);
            }
        }
    }

    /// <summary>
    /// Elenco dei parametri Mosaico del progetto. Edits go to the MosaicoParameters given; the
    /// caller keeps or drops them by the dialog result.
    /// </summary>
    public class ParametriMosaicoListDlg : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListView listViewParametri;
        private System.Windows.Forms.ColumnHeader columnHeaderNome;
        private System.Windows.Forms.ColumnHeader columnHeaderProgetto;
        private System.Windows.Forms.Button btnAggiungi;
        private System.Windows.Forms.Button btnModifica;
        private System.Windows.Forms.Button btnElimina;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnAnnulla;

        private MosaicoParameters _mosaicoParameters;

        public ParametriMosaicoListDlg(MosaicoParameters mosaicoParameters)
        {
            InitializeComponent();
            _mosaicoParameters = mosaicoParameters;
            LoadListViewParametri();
        }

        /// <summary>
        /// Carica l'elenco; i parametri con regole non valide sono in rosso
        /// </summary>
        private void LoadListViewParametri()
        {
            listViewParametri.Items.Clear();
            foreach (MosaicoParameter mpar in _mosaicoParameters.Parameters)
            {
                ListViewItem item = new ListViewItem(mpar.Name);
                item.SubItems.Add(MosaicoParameter.GetProjectParameterName(mpar.IsProjectParameter, mpar.Name));
                item.Tag = mpar.Id;
                if (!ParametroMosaicoDlg.CheckRules(mpar))
                    item.ForeColor = Color.Red;
                listViewParametri.Items.Add(item);
            }
            EnableControls();
        }

        private void EnableControls()
        {
            btnModifica.Enabled = btnElimina.Enabled = listViewParametri.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Apre ParametroMosaicoDlg sul parametro; false se annullato.
        /// </summary>
        private bool EditMosaicoParameter(MosaicoParameter mpar)
        {
            using (ParametroMosaicoDlg dlg = new ParametroMosaicoDlg())
            {
                dlg.MosaicoParameter = mpar;
                return dlg.ShowDialog(this) == DialogResult.OK;
            }
        }

        private void btnAggiungi_Click(object sender, EventArgs e)
        {
            // A new parameter has id 0 until it is added, so it clashes with no other id.
            MosaicoParameter mpar = new MosaicoParameter();
            if (!EditMosaicoParameter(mpar))
                return;
            _mosaicoParameters.AddMosaicoParameter(mpar);
            LoadListViewParametri();
        }

        private void btnModifica_Click(object sender, EventArgs e)
        {
            if (listViewParametri.SelectedItems.Count <= 0)
                return;
            int mparId = (int)listViewParametri.SelectedItems[0].Tag;
            // The copy keeps the id, so it takes the original's place only on OK.
            MosaicoParameter mpar = _mosaicoParameters.CopyMosaicoParameter(mparId);
            if (!EditMosaicoParameter(mpar))
                return;
            _mosaicoParameters.ReplaceMosaicoParameter(mparId, mpar);
            LoadListViewParametri();
        }

        private void btnElimina_Click(object sender, EventArgs e)
        {
            if (listViewParametri.SelectedItems.Count <= 0)
                return;
            _mosaicoParameters.RemoveMosaicoParameter((int)listViewParametri.SelectedItems[0].Tag);
            LoadListViewParametri();
        }

        private void listViewParametri_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        private void listViewParametri_DoubleClick(object sender, EventArgs e)
        {
            btnModifica_Click(sender, e);
        }

        #region Codice generato da Progettazione Windows Form
        private void InitializeComponent()
        {
            this.listViewParametri = new System.Windows.Forms.ListView();
            this.columnHeaderNome = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderProgetto = new System.Windows.Forms.ColumnHeader();
            this.btnAggiungi = new System.Windows.Forms.Button();
            this.btnModifica = new System.Windows.Forms.Button();
            this.btnElimina = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnAnnulla = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listViewParametri
            // 
            this.listViewParametri.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderNome,
            this.columnHeaderProgetto});
            this.listViewParametri.FullRowSelect = true;
            this.listViewParametri.HideSelection = false;
            this.listViewParametri.Location = new System.Drawing.Point(12, 12);
            this.listViewParametri.MultiSelect = false;
            this.listViewParametri.Name = "listViewParametri";
            this.listViewParametri.Size = new System.Drawing.Size(420, 240);
            this.listViewParametri.TabIndex = 0;
            this.listViewParametri.UseCompatibleStateImageBehavior = false;
            this.listViewParametri.View = System.Windows.Forms.View.Details;
            this.listViewParametri.SelectedIndexChanged += new System.EventHandler(this.listViewParametri_SelectedIndexChanged);
            this.listViewParametri.DoubleClick += new System.EventHandler(this.listViewParametri_DoubleClick);
            // 
            // columnHeaderNome
            // 
            this.columnHeaderNome.Text = "Nome";
            this.columnHeaderNome.Width = 190;
            // 
            // columnHeaderProgetto
            // 
            this.columnHeaderProgetto.Text = "Parametro di Progetto Revit";
            this.columnHeaderProgetto.Width = 220;
            // 
            // btnAggiungi
            // 
            this.btnAggiungi.Location = new System.Drawing.Point(444, 12);
            this.btnAggiungi.Name = "btnAggiungi";
            this.btnAggiungi.Size = new System.Drawing.Size(88, 26);
            this.btnAggiungi.TabIndex = 1;
            this.btnAggiungi.Text = "Aggiungi...";
            this.btnAggiungi.UseVisualStyleBackColor = true;
            this.btnAggiungi.Click += new System.EventHandler(this.btnAggiungi_Click);
            // 
            // btnModifica
            // 
            this.btnModifica.Location = new System.Drawing.Point(444, 44);
            this.btnModifica.Name = "btnModifica";
            this.btnModifica.Size = new System.Drawing.Size(88, 26);
            this.btnModifica.TabIndex = 2;
            this.btnModifica.Text = "Modifica...";
            this.btnModifica.UseVisualStyleBackColor = true;
            this.btnModifica.Click += new System.EventHandler(this.btnModifica_Click);
            // 
            // btnElimina
            // 
            this.btnElimina.Location = new System.Drawing.Point(444, 76);
            this.btnElimina.Name = "btnElimina";
            this.btnElimina.Size = new System.Drawing.Size(88, 26);
            this.btnElimina.TabIndex = 3;
            this.btnElimina.Text = "Elimina";
            this.btnElimina.UseVisualStyleBackColor = true;
            this.btnElimina.Click += new System.EventHandler(this.btnElimina_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(350, 264);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(88, 26);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnAnnulla
            // 
            this.btnAnnulla.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAnnulla.Location = new System.Drawing.Point(444, 264);
            this.btnAnnulla.Name = "btnAnnulla";
            this.btnAnnulla.Size = new System.Drawing.Size(88, 26);
            this.btnAnnulla.TabIndex = 5;
            this.btnAnnulla.Text = "Annulla";
            this.btnAnnulla.UseVisualStyleBackColor = true;
            // 
            // ParametriMosaicoListDlg
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnAnnulla;
            this.ClientSize = new System.Drawing.Size(544, 302);
            this.Controls.Add(this.listViewParametri);
            this.Controls.Add(this.btnAggiungi);
            this.Controls.Add(this.btnModifica);
            this.Controls.Add(this.btnElimina);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnAnnulla);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParametriMosaicoListDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Parametri Mosaico";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
