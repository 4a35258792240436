/*
 * Gathers small helpers for a Revit add-in: a tree view that ignores left-button double-clicks, a
 * holder for an element and three room references, a progress dialog without a control box, and
 * two name/value property records. RevitPropInfo keeps a boxed value and sums into it only when
 * that value is a double or an int. RevitPropInfo2 stores any object and removes carriage returns
 * from its name. The types share no state, and the only call order is ProgressDlg's layout setup,
 * which runs inside its constructor.
 */
using Autodesk.Revit.DB;
using Syncfusion.XlsIO;
using System;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ReviLink2k25n
{
    public class TreeViewNoDBClick : TreeView
    {
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // 0x0203 is the Win32 left-button double-click message. Returning before base.WndProc
            // means the native tree control never handles it, so its built-in double-click
            // behaviour does not run.
            const int WM_LBUTTONDBLCLK = 0x0203;
            if (m.Msg == WM_LBUTTONDBLCLK)
            {
                // this is where our double click will be caught
                m.Result = IntPtr.Zero;
                return;
            }

            // Every other message is passed on unchanged.
            base.WndProc(ref m);
        }
    }

    public class SampleElement
    {
        public Element Elemento { get; set; }
        public Element FromRoom { get; set; }
        public Element ToRoom { get; set; }
        public Element Room { get; set; }

        /// <summary>
        /// All four references start null until a caller sets them.
        /// </summary>
        public SampleElement()
        {
            Elemento = null;
            FromRoom = null;
            ToRoom = null;
            Room = null;
        }
    }

    public class ProgressDlg : Form
    {
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// The label and progress bar are public, so code outside the form can change the status
        /// text and the bar's value.
        /// </summary>
        public Label lblStatus;
        public ProgressBar progCtrl;

        public ProgressDlg()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a one-column table with the label in row 0 and the bar in row 1, and a third row
        /// that stays empty at a fixed 10 pixels. Because ControlBox is false, the dialog has no
        /// caption buttons, and TopMost keeps it above other windows.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.lblStatus = new Label();
            this.progCtrl = new ProgressBar();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowOnly;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblStatus, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.progCtrl, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(273, 59);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(3, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(265, 33);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.Text = "Elaborazione in corso...";
            // 
            // progCtrl
            // 
            this.progCtrl.Location = new System.Drawing.Point(3, 36);
            this.progCtrl.Name = "progCtrl";
            this.progCtrl.Size = new System.Drawing.Size(267, 10);
            this.progCtrl.TabIndex = 1;
            // 
            // ProgressDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowOnly;
            this.ClientSize = new System.Drawing.Size(393, 148);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ProgressDlg";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Attendere prego...";
            this.TopMost = true;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    public class RevitPropInfo
    {
        //Class data members:
        public string strPName; //Revit property name
        public object objPValue; //Revit property value

        //First version of the construct function:
        public RevitPropInfo()
        {
            objPValue = null;
            strPName = "";
        }
        public void SetPropInfo(string sPName) //To set just the property name
        {
            strPName = sPName;
        }

        //Other versions of the construct function:
        public RevitPropInfo(string sPName, string sVal) //For strings
        {
            SetPropInfo(sPName); //Call the initialization function defined above
            objPValue = sVal;
        }
        public RevitPropInfo(string sPName, double dVal) //For doubles
        {
            SetPropInfo(sPName); //Call the initialization function defined above
            objPValue = dVal;
        }
        public RevitPropInfo(string sPName, int nVal) //For integers
        {
            SetPropInfo(sPName); //Call the initialization function defined above
            objPValue = nVal;
        }
        public RevitPropInfo(string sPName, bool bVal) //For booleans
        {
            SetPropInfo(sPName); //Call the initialization function defined above
            objPValue = bVal;
        }

        //Which function returns true if data aggregation can be done on the data property?
        public bool CanAggregate()
        {
            // Only a boxed double or int counts as aggregatable. Null, strings and bools return
            // false, so IncreaseWith and Add leave them unchanged.
            if (objPValue != null)
            {
                if (objPValue is double || objPValue is int)
                {
                    return true;
                }
            }
            return false;
        }
        //Which function performs the incrementation and stores the result?	
        public void IncreaseWith(double objVal)
        {
            if (CanAggregate())
            {

                if (objPValue is double)
                {
                    objPValue = (double)objPValue + objVal;
                }
                else if (objPValue is int)
                {
                    // Convert.ToInt32 rounds halves to even. Adding 2.5 to an int 3 gives 5, while
                    // adding 3.5 gives 7.
                    objPValue = (int)objPValue + Convert.ToInt32(objVal);
                }
            }
        }
        public void Add(int objVal)
        {
            if (CanAggregate())
            {
                if (objPValue is double)
                {
                    // The int argument widens to double, so the stored value keeps its original
                    // type either way.
                    objPValue = (double)objPValue + objVal;
                }
                else if (objPValue is int)
                {
                    objPValue = (int)objPValue + objVal;
                }
            }
        }
    }

    public class RevitPropInfo2
    {
        public string strPName;
        public object objPValue;

        public RevitPropInfo2()
        {
            strPName = "";
            objPValue = null;
        }
        public RevitPropInfo2(string strName, object obj)
        {
            // A name such as "Area\r" becomes "Area". A null name throws here.
            strPName = strName.Replace("\r", "");
            objPValue = obj;
        }

        public static System.Collections.Generic.List<string> PrivateNames = new System.Collections.Generic.List<string>() { "Esclusione", "Spessore", "Numero elementi", ".Area", ".Volume", ".AreaDipinta", };
    }
}
