using System;
using System.Windows.Forms;

namespace ReviLink2k25n
{
    /// <summary>
    /// Opzioni: the four parameter names kept in the add-in's config file (see
    /// CSGlobals.GetConfigParam and SetConfigParam).
    /// </summary>
    public partial class ConfigurationDlg : System.Windows.Forms.Form
    {
        public ConfigurationDlg()
        {
            InitializeComponent();
        }

        private void ConfigurationDlg_Load(object sender, EventArgs e)
        {
            // GetConfigParam fills its defaults first, so missing settings show their defaults.
            string strFamilyName = "";
            string strElementName = "";
            string strElementCommento = "";
            string strCosto = "";
            CSGlobals.GetConfigParam(ref strFamilyName, ref strElementName, ref strElementCommento, ref strCosto);

            textBoxFamilyName.Text = strFamilyName;
            textBoxElementName.Text = strElementName;
            textBoxElementCommento.Text = strElementCommento;
            textBoxCosto.Text = strCosto;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // SetConfigParam reports its own errors; on failure the dialog stays open.
            if (CSGlobals.SetConfigParam(textBoxFamilyName.Text, textBoxElementName.Text, textBoxElementCommento.Text, textBoxCosto.Text))
            {
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
