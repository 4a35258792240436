using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace ReviLink2k25n
{
    /// <summary>
    /// Asks, one issue at a time, which parameter of the element replaces a parameter that an
    /// article formula names but the element lacks. The manager moves on by itself past issues
    /// it can answer from earlier choices; the dialog closes when no issue is left.
    /// </summary>
    public partial class ParametriIssuesDlg : System.Windows.Forms.Form
    {
        public CSFormulaParameterIssueManager IssuesManager { get; set; }

        public ParametriIssuesDlg()
        {
            InitializeComponent();
        }

        private void ParametriIssuesDlg_Load(object sender, EventArgs e)
        {
            if (IssuesManager.CurrentIssue == null)
            {
                Close();
                return;
            }
            ShowCurrentIssue();
        }

        /// <summary>
        /// The list holds "(nessuna sostituzione)" first and then the element's parameters in the
        /// order of GetElemParamsName, so the selected index is the one ResolveIssues expects.
        /// </summary>
        private void ShowCurrentIssue()
        {
            CSFormulaParameterIssue issue = IssuesManager.CurrentIssue;
            Element elem = issue.Element;
            CSMosElemInfo.CSMosArtInfo art = issue.ArtInfo;

            labelElementoValue.Text = string.Format("{0} - {1} (Id {2})", elem.Category != null ? elem.Category.Name : "", elem.Name, elem.Id);
            labelArticoloValue.Text = string.Format("Id {0}", art.nIdArticolo);
            labelParametroValue.Text = IssuesManager.GetCurrentIssueDesc();
            textBoxFormule.Text = string.Format("Prezzo unitario: {0}\r\nLunghezza: {1}\r\nLarghezza: {2}\r\nAltezza: {3}\r\nQuantità: {4}",
                art.strFrmPU, art.strFrmLun, art.strFrmLar, art.strFrmAlt, art.strFrmQta);

            // GetElemParamsName also fills the manager's cache that ResolveIssues reads the
            // chosen parameter from.
            List<FormulaParameterIssueInfo> elemParams = IssuesManager.GetElemParamsName(elem);
            listBoxParametri.BeginUpdate();
            listBoxParametri.Items.Clear();
            listBoxParametri.Items.Add("(nessuna sostituzione)");
            foreach (FormulaParameterIssueInfo parInfo in elemParams)
            {
                // The same name can be both an instance and a type parameter.
                listBoxParametri.Items.Add(parInfo.IsTypeParameter ? parInfo.Name + " (tipo)" : parInfo.Name);
            }
            listBoxParametri.EndUpdate();
            listBoxParametri.SelectedIndex = 0;
        }

        private void btnApplica_Click(object sender, EventArgs e)
        {
            IssuesManager.ResolveIssues(listBoxParametri.SelectedIndex);
            if (IssuesManager.CurrentIssue == null)
            {
                this.DialogResult = DialogResult.OK;
                return;
            }
            ShowCurrentIssue();
        }
    }
}
