/*
 * Shows the current Revit selection as a property tree that the user can copy from. When the form
 * loads, each selected element is placed under a chain of grouping nodes: creation phase, level or
 * host, category path, then family and type. Below that come the element's parameters, extras for
 * its kind, and material areas and volumes. Grouping nodes are matched by exact text, so elements
 * that share a phase, level, category or type share one branch. Every value node carries a
 * RevitPropInfo tag. Selecting, double-clicking or dragging a node turns that tag into a clipboard
 * payload: a binary "QuataNiaNumber" format plus plain text for numbers and booleans, and text
 * only for strings.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace ReviLink2k25n
{
	/// <summary>
	/// Riepilogo per SelectPropertyDlg.
	/// </summary>
	public  class SelectPropertyDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TreeView treeParametri;
		private System.Windows.Forms.ProgressBar prgBar;
		private System.Windows.Forms.Button btnCopia;
		private System.Windows.Forms.Button btnChiudi;
		private System.Windows.Forms.PictureBox pictureBox2;
		// Required designer variable.
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Filled from the active document in the Load handler, before the tree is built.
		/// </summary>
		private CSMosDocLivInfos _ListaLivelli = new CSMosDocLivInfos();
		/// <summary>
		/// Filled from the active document in the Load handler, right after the level list.
		/// </summary>
		private CSMosDocFaseInfos _ListaFasi = new CSMosDocFaseInfos();

		public SelectPropertyDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Closing comes from this button's DialogResult of Cancel and from the form's
		/// CancelButton, both set in InitializeComponent, so the handler has no work to do.
		/// </summary>
		private void btnChiudi_Click(object sender, System.EventArgs e)
		{
		
		}
		/// <summary>
		/// Builds the clipboard payload for one tree node, or returns null when the node's value is
		/// null or of an unhandled type. Numbers and booleans go out twice: as a private
		/// "QuataNiaNumber" format carrying the value plus a spreadsheet number format, and as
		/// plain text. Strings go out as text only.
		/// </summary>
		private DataObject CopyItem(ref System.Windows.Forms.TreeNode Item)
		{
			// Precondition: the node's Tag must be a RevitPropInfo. Every tag set in this form is
			// one, and the callers check the node with CanCopyItem or rely on the Copy button
			// being enabled only for copyable nodes.
			RevitPropInfo prmInfo = (RevitPropInfo)Item.Tag;
			DataObject dao = null;
			if (prmInfo.objPValue != null)
			{
				// DataFormats.GetFormat registers this name with the system the first time it is
				// asked for, so it can be used as a clipboard format id.
				string objFormat = "QuataNiaNumber";
				try
				{
					if (prmInfo.objPValue is System.Double)
					{
						//wrap object into your custom format
						DataFormats.Format df = DataFormats.GetFormat(objFormat);
						System.IO.MemoryStream msData = new System.IO.MemoryStream();
						System.IO.BinaryWriter writer = new System.IO.BinaryWriter(msData);

						// The payload is laid out as an 8-byte double, then one length byte, then
						// BinaryWriter.Write(string). That call adds its own length prefix (one
						// byte for short strings) before the characters, so "0.?" gives 8 + 1 + 1
						// + 3 = 13 bytes.
						string Format = "0.?";//formato excel per numeri con cifre decimali

						double dblVal = (double)prmInfo.objPValue;
						writer.Write(dblVal);//0;content size
						byte len = (byte) Format.Length;
						writer.Write(len);//8;string length
						writer.Write(Format);//9;content
						writer.Close();
						msData.Close();
						dao = new DataObject();
						// ToArray still works after the stream is closed, which is why Close can
						// come before this call.
						dao.SetData(df.Name, msData.ToArray());
						// The text copy uses double.ToString with the current culture, so the
						// decimal separator follows the user's regional settings.
						dao.SetData(DataFormats.Text,true, dblVal.ToString());
					}
					else if (prmInfo.objPValue is int)
					{
						//wrap object into your custom format
						DataFormats.Format df = DataFormats.GetFormat(objFormat);
						System.IO.MemoryStream msData = new System.IO.MemoryStream();
						System.IO.BinaryWriter writer = new System.IO.BinaryWriter(msData);

						string Format = "0";//formato excel per numeri senza cifre decimali

						// The int is widened to double so the binary payload keeps the same 8-byte
						// layout as the Double branch; only the number format string differs.
						double intVal = (int)prmInfo.objPValue;
						writer.Write(intVal);//0;content size
						byte len = (byte) Format.Length;
						writer.Write(len);//8;string length
						writer.Write(Format);//9;content
						writer.Close();
						msData.Close();
						dao = new DataObject();
						dao.SetData(df.Name, msData.ToArray());
						dao.SetData(DataFormats.Text,true, ((int)intVal).ToString());
					}
					else if (prmInfo.objPValue is System.Boolean)
					{
						//wrap object into your custom format
						DataFormats.Format df = DataFormats.GetFormat(objFormat);
						System.IO.MemoryStream msData = new System.IO.MemoryStream();
						System.IO.BinaryWriter writer = new System.IO.BinaryWriter(msData);

						string Format = "0";//formato excel per numeri senza cifre decimali

						// A boolean is written as the number 1 or 0 with an integer format, while
						// the text copy reads "Si" or "No".
						double intVal = ((bool)prmInfo.objPValue==true) ? 1 : 0;
						writer.Write(intVal);//0;content size
						byte len = (byte) Format.Length;
						writer.Write(len);//8;string length
						writer.Write(Format);//9;content
						writer.Close();
						msData.Close();
						dao = new DataObject();
						dao.SetData(df.Name, msData.ToArray());
						dao.SetData(DataFormats.Text,true, ((bool)prmInfo.objPValue==true) ? "Si" : "No");
					}
					else if (prmInfo.objPValue is System.String)
					{
						string strVal = (string)prmInfo.objPValue;
						// Strings get no custom format, so a paste target receives plain text
						// only.
						dao = new DataObject(DataFormats.Text, strVal);
					}
				}
				catch (Exception ex)
				{
					// Create a TaskDialog object
					Autodesk.Revit.UI.TaskDialog taskDialog = new Autodesk.Revit.UI.TaskDialog("Copia Proprietà");

					// Configure the TaskDialog
					taskDialog.MainInstruction ="Copia Proprietà";
					taskDialog.MainContent = "Si è verificato un errore durante la copia del dato:\r\n" + ex.Message;

					// Show the TaskDialog
					taskDialog.Show();
					
					// On any failure the user sees a TaskDialog and the method returns null
					// instead of a half-built payload.
					dao = null;
				}
			}
			// Returns null when the value is null or is not a double, int, bool or string.
			return dao;
		}
		private void btnCopia_Click(object sender, System.EventArgs e)
		{
			// This runs only when the button is enabled, and AfterSelect enables it only for nodes
			// that pass CanCopyItem.
			if (treeParametri.SelectedNode!=null)
			{
				System.Windows.Forms.TreeNode item = treeParametri.SelectedNode;
				DataObject dao = CopyItem(ref item);
				// Passing true keeps the data on the clipboard after the application exits.
				Clipboard.SetDataObject(dao, true);
			}
		}
		/// <summary>
		/// Accepts exactly the four value types that CopyItem can serialise, so a true result means
		/// CopyItem builds a non-null payload unless it throws.
		/// </summary>
		private bool CanCopyItem(ref System.Windows.Forms.TreeNode Item)
		{
			if (Item != null && Item.Tag!=null)
			{
				RevitPropInfo prmInfo = (RevitPropInfo)Item.Tag;
				if (prmInfo.objPValue != null)
				{
					if (prmInfo.objPValue is System.Double || 
						prmInfo.objPValue is System.Int32 ||
						prmInfo.objPValue  is System.Boolean ||
						prmInfo.objPValue is System.String)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the payload for the dragged node and starts a copy-only drag, so a drop target
		/// can never move the item. A node that cannot be copied starts no drag at all.
		/// </summary>
		private void treeParametri_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			if (e.Item != null)
			{
				System.Windows.Forms.TreeNode item = (System.Windows.Forms.TreeNode)e.Item;
				if (CanCopyItem(ref item))
				{
					DataObject dao = CopyItem(ref item);
					if (dao!=null)
						this.DoDragDrop(dao, DragDropEffects.Copy);
				}
			}	
		}

		/// <summary>
		/// The mouse click that begins a double-click has already selected the node, so
		/// SelectedNode is the node under the pointer.
		/// </summary>
		private void treeParametri_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (treeParametri.SelectedNode!=null)
			{
				System.Windows.Forms.TreeNode item = treeParametri.SelectedNode;
				if (CanCopyItem(ref item))
				{
					DataObject dao = CopyItem(ref item);
					Clipboard.SetDataObject(dao, true);
				}
			}	
		}

		/// <summary>
		/// Keeps the Copy button, which is also the form's AcceptButton, in step with whether the
		/// newly selected node can be copied.
		/// </summary>
		private void treeParametri_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			System.Windows.Forms.TreeNode item = e.Node;
			if (item!=null && CanCopyItem(ref item))
				btnCopia.Enabled = true;
			else
				btnCopia.Enabled = false;
		}

		/// <summary>
		/// Adds one child node per parameter, with text "Name : Value". Numeric values are tried
		/// first with unit conversion; if that yields no tag, the parameter's data type decides how
		/// the value is read. A parameter ends with no node when its name or value string is empty,
		/// and with no tag when no RevitPropInfo could be built.
		/// </summary>
		private void AppendEntityParameters(ref System.Windows.Forms.TreeNode NodeRoot, ref ParameterSetIterator prmIter)
		{
			if (prmIter!=null)
			{
				while (prmIter.MoveNext())
				{
					// DoEvents lets the progress bar repaint and other queued messages run during
					// long parameter lists. Event handlers can therefore run while the tree is
					// still being filled.
					System.Windows.Forms.Application.DoEvents();

					string	strParamName;
					string	strParamValue;
					Parameter	RevitPrm = (Parameter)prmIter.Current;
					strParamName = RevitPrm.Definition.Name;
					strParamValue = "";
					RevitPropInfo rpi = null; //dati dell'informazione sul nodo per copiare il dato
					//il valore non dovrebbe essere utilizzato!!! il dato SEMPRE nell'unità di misura corrente
					//ma in caso di bisogno lo si riutilizza come prima...
					double? dblRawVal = null;
					// Only Double and Integer storage produce a raw number; ElementId and String
					// parameters go straight to the data-type branch below.
					if (RevitPrm.StorageType==StorageType.Double)
						dblRawVal = RevitPrm.AsDouble();
					else if (RevitPrm.StorageType==StorageType.Integer)
						dblRawVal = RevitPrm.AsInteger();
					if (dblRawVal != null)
					{
						try
						{
							// For a double with a display unit, the value is converted to that
							// unit. If the unit id is not a unit, rpi stays null and the data-type
							// branch takes over.
							if (RevitPrm.Ext_HasDisplayUnitType() && RevitPrm.StorageType==StorageType.Double)
							{
								//traduzione in unità di misura corrente
								if (UnitUtils.IsUnit(RevitPrm.GetUnitTypeId()))
								{
									double dblConverted = CSGlobals.ConvertFromInternalUnits((double)dblRawVal, RevitPrm.GetUnitTypeId());
									
									//aggiunta del dato al nodo
									strParamValue = dblConverted.ToString();
									rpi = new RevitPropInfo(strParamName, dblConverted);
								}
							}
							else if (RevitPrm.Definition.GetDataType()==SpecTypeId.Int.Integer)
							{
								strParamValue = dblRawVal.ToString();
								rpi = new RevitPropInfo(strParamName, (double)dblRawVal);
							}
						}
						catch(Exception ex)
						{
		
						}
					}
					// This branch also catches integer-stored parameters whose spec is not
					// Integer. A Yes/No parameter stored as an integer gets a raw value above but
					// no tag, so it ends up in the Boolean.YesNo case below.
					if (rpi==null)
					{
						ForgeTypeId revitDataType = RevitPrm.Definition.GetDataType();
						if (revitDataType.IsValidObject)
						{//nuovo metodo di lettura dato per le proprietà reali e stringa e materiali
							// For a material reference, the ElementId is resolved to the material
							// element and its name is stored. An id that resolves to nothing
							// produces no node.
							if (revitDataType==SpecTypeId.String.Text || revitDataType==SpecTypeId.String.Url || revitDataType==SpecTypeId.Reference.Material)
							{
								switch (RevitPrm.StorageType)
								{
									case StorageType.Double:
										double dblVal = RevitPrm.AsDouble();
										// A zero number leaves strParamValue empty, so the check
										// at the end of the loop adds no node for it. The same
										// rule holds in the Number and Currency cases.
										if (dblVal != 0)
										{
											strParamValue = dblVal.ToString();
											rpi = new RevitPropInfo(strParamName, dblVal);
										}
										break;
									case StorageType.ElementId:
										ElementId elID = RevitPrm.AsElementId();
										Element elEl = CSGlobals.ActiveDocument.GetElement(elID);
										if (elEl!=null)
										{
											strParamValue = elEl.Name;
											rpi = new RevitPropInfo(strParamName, strParamValue);
										}
										break;
									case StorageType.Integer:
										int intVal = RevitPrm.AsInteger();
										if (intVal!=0)
										{
											strParamValue = intVal.ToString();
											rpi = new RevitPropInfo(strParamName, intVal);
										}
										break;
									case StorageType.String:
										strParamValue = RevitPrm.AsString();
										rpi = new RevitPropInfo(strParamName, strParamValue);
										break;
								}
							}
							else if (revitDataType.Equals(SpecTypeId.Number))
							{
								switch (RevitPrm.StorageType)
								{
									case StorageType.Double:
										double dblVal = RevitPrm.AsDouble();
										if (dblVal!=0)
										{
											strParamValue = dblVal.ToString();
											rpi = new RevitPropInfo(strParamName, dblVal);
										}
										break;
									case StorageType.Integer:
										int intVal = RevitPrm.AsInteger();
										if (intVal!=0)
										{
											strParamValue = intVal.ToString();
											rpi = new RevitPropInfo(strParamName, intVal);
										}
										break;
								}
							}
							else if (revitDataType.Equals(SpecTypeId.Boolean.YesNo))
							{
								switch (RevitPrm.StorageType)
								{
									case StorageType.Double:
										double dblVal = RevitPrm.AsDouble();
										strParamValue = (dblVal!=0) ? "Si" : "No";
										rpi = new RevitPropInfo(strParamName, (dblVal!=0));
										break;
									case StorageType.Integer:
										strParamValue = (RevitPrm.AsInteger()!=0) ? "Si" : "No";
										rpi = new RevitPropInfo(strParamName, (RevitPrm.AsInteger()!=0));
										break;
									// Text in a Yes/No parameter is shown but not tagged, so that
									// node cannot be copied.
									case StorageType.String:
										strParamValue = RevitPrm.AsString();
										break;
								}
							}
							else if (revitDataType.Equals(SpecTypeId.Currency))
							{
								switch (RevitPrm.StorageType)
								{
									case StorageType.Double:
										double dblVal = RevitPrm.AsDouble();
										if (dblVal!=0)
										{
											strParamValue = dblVal.ToString();
											rpi = new RevitPropInfo(strParamName, dblVal);
										}
										break;
									case StorageType.Integer:
										int intVal = RevitPrm.AsInteger();
										if (intVal!=0)
										{
											strParamValue = intVal.ToString();
											rpi = new RevitPropInfo(strParamName, intVal);
										}
										break;
								}
							}
							else
							{
								// For all other data types Revit's own formatted string, units
								// included, is shown and tagged as a string. Copying it therefore
								// yields text only, never a number.
								strParamValue = RevitPrm.AsValueString();
								rpi = new RevitPropInfo(strParamName, strParamValue);
							}
						}
					}
					// Both name and value must be non-empty; this drops zero numbers and
					// unresolved references.
					if (strParamName!=null && strParamName.Length>0 && strParamValue!=null && strParamValue.Length>0)
					{
						System.Windows.Forms.TreeNode item = NodeRoot.Nodes.Add(strParamName + " : " + strParamValue);
						if (rpi!=null)
							item.Tag = rpi;
					}
				}
			}
		}
		/// <summary>
		/// Searches only the direct children of the given collection and returns the first node
		/// whose text equals strNome under the culture-sensitive CompareTo, or null.
		/// </summary>
		private System.Windows.Forms.TreeNode GetNodeWithName(TreeNodeCollection NodesToTest, string strNome)
		{
			foreach (System.Windows.Forms.TreeNode item in NodesToTest)
			{
				if (item.Text.CompareTo(strNome)==0)
					return item;
			}
			return null;
		}
		/// <summary>
		/// Finds or creates the family node (prefix plus name), then the "Tipo:" node beneath it.
		/// It moves NodesToTest to the deepest node reached, so the caller adds the element node
		/// there. Parameters are appended only when a node is newly created, so a family shared by
		/// several selected elements lists them once. An empty family name puts the type node
		/// straight under the incoming collection. An empty type name returns null and leaves
		/// NodesToTest at the family node, or unchanged when both names are empty.
		/// </summary>
		private System.Windows.Forms.TreeNode AppendFamigliaTipoNode(ref TreeNodeCollection NodesToTest, string strPrefixFamiglia, string strNomeFamily, ParameterSetIterator prmIterFamily, string strNomeTipo, ParameterSetIterator prmIterTipo)
		{
			if (!string.IsNullOrEmpty(strNomeFamily))
			{
				//qui ho nome famiglia
				strPrefixFamiglia = (string.IsNullOrEmpty(strPrefixFamiglia)) ? "" : strPrefixFamiglia + " ";
				string strNodeNameFamily = strPrefixFamiglia + strNomeFamily;
				System.Windows.Forms.TreeNode node = GetNodeWithName(NodesToTest, strNodeNameFamily);
				if (node==null)
				{
					node = NodesToTest.Add(strNodeNameFamily);
					RevitPropInfo rpi = new RevitPropInfo();
					rpi.objPValue = strNomeFamily;
					node.Tag = rpi;
					if (prmIterFamily!=null)
						AppendEntityParameters(ref node, ref prmIterFamily);
				}
				NodesToTest = node.Nodes;
			}
			if (!string.IsNullOrEmpty(strNomeTipo))
			{
				//aggiungi tipo
				string strNodeNameTipo = "Tipo: "+ strNomeTipo;
				System.Windows.Forms.TreeNode node = GetNodeWithName(NodesToTest, strNodeNameTipo);
				if (node==null)
				{
					node = NodesToTest.Add(strNodeNameTipo);
					RevitPropInfo rpi = new RevitPropInfo();
					rpi.objPValue = strNomeTipo;
					node.Tag = rpi;
					if (prmIterTipo!=null)
						AppendEntityParameters(ref node, ref prmIterTipo);
				}
				NodesToTest = node.Nodes;
				return node;
			}
			return null;
		}

		/// <summary>
		/// Places one element in the tree in a fixed order: creation phase, then level or host,
		/// then the category chain from top to bottom, then family and type. The element node
		/// follows, holding its demolition phase, parameters, extras for its kind, and materials.
		/// Each grouping step reuses a node with the same text, so the order of these steps decides
		/// the shape of the shared branches.
		/// </summary>
		private void NewTreeElement(Element Elem)
		{
			if(Elem==null)
				return;

			// Revit's "???" name is treated like an empty name.
			string strName = (string.IsNullOrEmpty(Elem.Name)||Elem.Name.CompareTo("???")==0) ? "Elemento senza nome" : Elem.Name;

			CSGlobals.TipoElemento eType = CSGlobals.GetTipoElemento(Elem);
			//dai per scontato che dopo la classificazione il tipo è quello giusto
			//in tutti gli altri casi eType sarà TEALL

			System.Windows.Forms.TreeNode NodeRoot = null;
			System.Windows.Forms.TreeNode NodeLevel = null;
			System.Windows.Forms.TreeNode NodeCategoriaFamilyElem = null;

			System.Windows.Forms.TreeNodeCollection NodesToTest = null;
			ElementId idType;
			Category oCurElemCategory;
			List<Category> oListCategory;

			//proprietà su fase creazione oggetto
			if (Elem.CreatedPhaseId!=ElementId.InvalidElementId && Elem.IsPhaseCreatedValid(Elem.CreatedPhaseId))
			{
				Element ePhase = CSGlobals.ActiveDocument.GetElement(Elem.CreatedPhaseId);
				NodeRoot = GetNodeWithName(treeParametri.Nodes, ePhase.Name);
				
				if (NodeRoot==null)
				{
					NodeRoot = treeParametri.Nodes.Add(ePhase.Name);
					RevitPropInfo rpi = new RevitPropInfo();
					rpi.objPValue = ePhase.Name;
					NodeRoot.Tag = rpi;
				}
			}

			// Livello dell'elemento
			if (!Elem.LevelId.Equals(ElementId.InvalidElementId))
			{
				Element CurLevel = Elem.Document.GetElement(Elem.LevelId);
				// Nome livello dell'elemento
				string strLevelNodeName = (CurLevel!=null && !string.IsNullOrEmpty(CurLevel.Name)) ? CurLevel.Name : "";
				if (NodeRoot!=null)
					NodeLevel = GetNodeWithName(NodeRoot.Nodes, strLevelNodeName);
				else
					NodeLevel = GetNodeWithName(treeParametri.Nodes, strLevelNodeName);
				if (NodeLevel==null)
				{
					if (NodeRoot!=null)
						NodeLevel = NodeRoot.Nodes.Add(strLevelNodeName);
					else
						NodeLevel = treeParametri.Nodes.Add(strLevelNodeName);
					RevitPropInfo rpi = new RevitPropInfo();
					rpi.objPValue = strLevelNodeName;
					NodeLevel.Tag = rpi;
				}
				if (NodeRoot==null)
					NodeRoot = NodeLevel;
			}
			//gestione FamilyInstance esterni (facelive hosted)
			if (NodeLevel==null && eType==CSGlobals.TipoElemento.TEIFI)
			{
				FamilyInstance fi = (FamilyInstance)Elem;
				if (fi.Host!=null && CSGlobals.GetTipoElemento(fi.Host)==CSGlobals.TipoElemento.TEL && fi.Host.Name!=null && fi.Host.Name.Length>0)
				{
					if (NodeRoot!=null)
						NodeLevel = GetNodeWithName(NodeRoot.Nodes, fi.Host.Name);
					else
						NodeLevel = GetNodeWithName(treeParametri.Nodes, fi.Host.Name);
					if (NodeLevel==null)
					{
						if (NodeRoot!=null)
							NodeLevel = NodeRoot.Nodes.Add(fi.Host.Name);
						else
							NodeLevel = treeParametri.Nodes.Add(fi.Host.Name);
						RevitPropInfo rpi = new RevitPropInfo();
						rpi.objPValue = fi.Host.Name;
						NodeLevel.Tag = rpi;
					}
					if (NodeRoot==null)
					NodeRoot = NodeLevel;
				}
			}
			// Grouping continues from the deepest node built so far: level, otherwise phase,
			// otherwise the tree root.
			NodesToTest = (NodeLevel!=null) ? NodeLevel.Nodes : (NodeRoot!=null) ? NodeRoot.Nodes : treeParametri.Nodes;

			// Categoria del tipo di elemento
			//creo gerarchia=> partendo da quella corrente salgo di livello fino a raggiungere quella più in alto e freno!
			oCurElemCategory = Elem.Category;
			// The Parent chain is walked upward and each category is inserted at index 0, so the
			// list runs from the top category down to the element's own. Example: a subcategory
			// whose parent is Walls gives [Walls, subcategory].
			oListCategory = new List<Category>();
			while (oCurElemCategory!=null)
			{
				//aggiungo categoria in testa alla lista
				oListCategory.Insert(0, oCurElemCategory);			
				//avvio il conto alla rovescia per raggiungere la prima
				oCurElemCategory = oCurElemCategory.Parent;
			}
			
			// Each category is found or created and then descended into, so elements with the same
			// category path share nodes.
			foreach(Category ic in oListCategory)
			{
				//aggiungo o inserisco le categorie nalla gerarchia raggiunta
				string strCatNodeName = (string.IsNullOrEmpty(ic.Name) || ic.Name.CompareTo("???")==0) ? "Categoria senza nome" : ic.Name;
				System.Windows.Forms.TreeNode nCat = GetNodeWithName(NodesToTest, strCatNodeName);
				if (nCat==null)
				{
					nCat = NodesToTest.Add(strCatNodeName);
					RevitPropInfo rpi = new RevitPropInfo();
					rpi.objPValue = ic.Name;
					nCat.Tag = rpi;	
				}
				NodesToTest = nCat.Nodes;
			}

			//proprietà id TIPO elemento (se esiste): si suppone che il node sia stato preparato in precedenza e
			//definito il nodo di riferimento per terminare la gerarchia con l'aggiunta del relativo prefisso famiglia
			idType = Elem.GetTypeId();			
			switch (eType)
			{
				// For TEHOW the type is cast to WallType. Only the type's parameters are listed;
				// the family level gets a name but no parameters.
				case CSGlobals.TipoElemento.TEHOW:
					//proprietà elemento TIPO parete di sistema
					if (idType!=null && idType!=ElementId.InvalidElementId)
					{
						Element eTypeEl = CSGlobals.ActiveDocument.GetElement(idType);
						if (eTypeEl!=null)
						{
							WallType wType = (WallType)eTypeEl;//wType==eTypeEl
							string strFamilyName = CSGlobals.GetFamilyName(wType);
							AppendFamigliaTipoNode(ref NodesToTest, "Famiglia di sistema:",strFamilyName,null,wType.Name,wType.Parameters.ForwardIterator());
						}
					}
					break;
				// A null symbol or family becomes an empty name, and AppendFamigliaTipoNode then
				// skips that level of the hierarchy.
				case CSGlobals.TipoElemento.TEIFI://FamilyInstance
					//proprietà elemento FamilyInstance e tipo FamilySymbol
					FamilySymbol fySymbol = ((FamilyInstance)Elem).Symbol;
					Family fyFamily = (fySymbol!=null) ? fySymbol.Family : null;
					AppendFamigliaTipoNode(ref NodesToTest,"Famiglia:" , fyFamily?.Name??"",(fyFamily!=null)? fyFamily.Parameters.ForwardIterator() : null,fySymbol?.Name??"",(fySymbol!=null)? fySymbol.Parameters.ForwardIterator() : null);
					break;
				case CSGlobals.TipoElemento.TEIFIM://MullionType
					if (idType!=null && idType!=ElementId.InvalidElementId)
					{
						MullionType mType = ((MullionType)CSGlobals.ActiveDocument.GetElement(idType));
						Family eFamily = (mType!=null) ? mType.Family : null;
						AppendFamigliaTipoNode(ref NodesToTest,"Famiglia:" , eFamily?.Name??"",(eFamily!=null)? eFamily.Parameters.ForwardIterator() : null,mType?.Name??"",(mType!=null)? mType.Parameters.ForwardIterator() : null);
					}
					break;
				// The "Famiglia di sistema:" prefix is used only when a family name was found;
				// otherwise the type node goes directly under the category.
				default://proprietà elemento TIPO generico
					if (idType!=null && idType!=ElementId.InvalidElementId)
					{
						Element eTypeEl = CSGlobals.ActiveDocument.GetElement(idType);
						if (eTypeEl!=null)
						{
							string strFamilyName = CSGlobals.GetFamilyName(eTypeEl);
							AppendFamigliaTipoNode(ref NodesToTest,(string.IsNullOrEmpty(strFamilyName)) ? "": "Famiglia di sistema:",strFamilyName??"",null,eTypeEl.Name,eTypeEl.Parameters.ForwardIterator());
						}
					}
					break;
			}
			string strElemCatNodeName= "Elemento: "+ strName;
			// The element node is always added, never reused, so two selected elements with the
			// same name get separate nodes under the same branch.
			NodeCategoriaFamilyElem = NodesToTest.Add(strElemCatNodeName);
			RevitPropInfo rpiElem = new RevitPropInfo();
			rpiElem.objPValue = strName;
			NodeCategoriaFamilyElem.Tag = rpiElem;	
			NodesToTest = NodeCategoriaFamilyElem.Nodes;
			//proprietà fase demolizione (appena sotto elemento)
			if (Elem.DemolishedPhaseId!=ElementId.InvalidElementId && Elem.IsPhaseDemolishedValid(Elem.DemolishedPhaseId))
			{
				Element ePhase = CSGlobals.ActiveDocument.GetElement(Elem.DemolishedPhaseId);
				System.Windows.Forms.TreeNode node = NodeCategoriaFamilyElem.Nodes.Add("Fase demolizione: " + ePhase.Name);
				RevitPropInfo rpi = new RevitPropInfo();
				rpi.objPValue = ePhase.Name;
				node.Tag = rpi;	
			}

			// The document's display unit for length, used below to convert the wall width.
			ForgeTypeId pidLengthID = CSGlobals.ActiveDocument.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId();
			//parametri comuni a tutti gli elementi + area & volumi se esistono
			ParameterSetIterator prmIter = Elem.Parameters.ForwardIterator();
			// The element's own parameters come before the extras for its kind and the material
			// nodes.
			AppendEntityParameters(ref NodeCategoriaFamilyElem, ref prmIter);

			//proprietà singolo tipo elemento
			switch (eType)
			{
				case CSGlobals.TipoElemento.TEPART:
					//proprietà Part
					Part PartElItem = (Part) Elem;
					// The tag holds a bool, so copying this node gives 1 or 0 in the number format
					// and "Si"/"No" as text.
					System.Windows.Forms.TreeNode nxis = NodeCategoriaFamilyElem.Nodes.Add("Esclusione:"+((PartElItem.Excluded)? "Si" : "No"));
					RevitPropInfo rpiex = new RevitPropInfo();
					rpiex.objPValue = PartElItem.Excluded;
					nxis.Tag = rpiex;	
					IList<LinkElementId> eiIds = PartElItem.GetSourceElementIds();

					// Each source element that resolves through HostElementId is listed with its
					// own parameters and materials; ids that resolve to nothing are skipped.
					if (eiIds.Count > 0)
					{
						System.Windows.Forms.TreeNode NodeFigliParticolari = NodeCategoriaFamilyElem.Nodes.Add("Elementi Collegati");
						// Enumerate each of the contributing elements
						foreach (LinkElementId CurItem in eiIds)
						{
							// Get the associated element
							Element CollEl = Elem.Document.GetElement(CurItem.HostElementId);
							if (CollEl != null)
							{
								string strCollElName = (string.IsNullOrEmpty(CollEl.Name) || CollEl.Name.CompareTo("???")==0) ? "Elemento senza nome" : CollEl.Name;
								System.Windows.Forms.TreeNode nodeElement = NodeFigliParticolari.Nodes.Add("Elemento: " + strCollElName);
								prmIter = CollEl.Parameters.ForwardIterator();
								AppendEntityParameters(ref nodeElement, ref prmIter);
								//aggiunta proprietà materiali area volume se esiste
								AppendEntityMaterialsAreaVolume(ref nodeElement, CollEl);
							}
						}
					}
					break;
				case CSGlobals.TipoElemento.TEHOW://wall
					Wall wallItem = (Wall)Elem;
					// A zero width adds no node; any other width is shown and tagged in the
					// document's length display unit.
					if (wallItem.Width!=0)
					{
						double dblConverted = CSGlobals.ConvertFromInternalUnits(wallItem.Width, pidLengthID);
						System.Windows.Forms.TreeNode nwid = NodeCategoriaFamilyElem.Nodes.Add("Larghezza: " + dblConverted.ToString());
						RevitPropInfo rpi = new RevitPropInfo();
						rpi.objPValue = dblConverted;
						nwid.Tag = rpi;	
					}
					break;
				case CSGlobals.TipoElemento.TEIFI://FamilyInstance
					FamilyInstance FamItem = (FamilyInstance)Elem;
					StructuralType eStructType = FamItem.StructuralType;
					// Each structural type adds one node tagged with its label string, so copying
					// it gives text only.
					switch (eStructType)
					{
						case StructuralType.Beam:
							System.Windows.Forms.TreeNode nbm = NodeCategoriaFamilyElem.Nodes.Add("Categoria strutturale: trave/beam");
							RevitPropInfo rpibm = new RevitPropInfo();
							rpibm.objPValue = "trave/beam";
							nbm.Tag = rpibm;
							break;
						case StructuralType.Brace:
							System.Windows.Forms.TreeNode nbr = NodeCategoriaFamilyElem.Nodes.Add("Categoria strutturale: sostegno/brace");
							RevitPropInfo rpibr = new RevitPropInfo();
							rpibr.objPValue = "sostegno/brace";
							nbr.Tag = rpibr;
							break;
						case StructuralType.Column:
							System.Windows.Forms.TreeNode nclm = NodeCategoriaFamilyElem.Nodes.Add("Categoria strutturale: colonna/column");
							RevitPropInfo rpiclm = new RevitPropInfo();
							rpiclm.objPValue = "colonna/column";
							nclm.Tag = rpiclm;
							break;
						case StructuralType.Footing:
							System.Windows.Forms.TreeNode nft = NodeCategoriaFamilyElem.Nodes.Add("Categoria strutturale: basamento/footing");
							RevitPropInfo rpift = new RevitPropInfo();
							rpift.objPValue = "basamento/footing";
							nft.Tag = rpift;
							break;
						case StructuralType.NonStructural:
							System.Windows.Forms.TreeNode nns = NodeCategoriaFamilyElem.Nodes.Add("Categoria strutturale: non strutturale/non structural");
							RevitPropInfo rpins = new RevitPropInfo();
							rpins.objPValue = "non strutturale/non structural";
							nns.Tag = rpins;
							break;
						case StructuralType.UnknownFraming:
							System.Windows.Forms.TreeNode nuf = NodeCategoriaFamilyElem.Nodes.Add("Categoria strutturale: frame sconosciuta/frame unknown");
							RevitPropInfo rpiuf = new RevitPropInfo();
							rpiuf.objPValue = "frame sconosciuta/frame unknown";
							nuf.Tag = rpiuf;
							break;
					}

					//proprietà stanze
					//La clausola try/catch ha lo scopo di evitare:
					//_Autodesk.Revit.Exceptions.ApplicationException: Documento con revisione errata per le stanze
					try
					{
						if (FamItem.Room!=null && !string.IsNullOrEmpty(FamItem.Room.Name))
						{
							System.Windows.Forms.TreeNode nroom = NodeCategoriaFamilyElem.Nodes.Add("Stanza:" + FamItem.Room.Name);
							RevitPropInfo rpiroom = new RevitPropInfo();
							rpiroom.objPValue = FamItem.Room.Name;
							nroom.Tag = rpiroom;
						}
					}
					catch (Exception ex)
					{

					}
					break;
				// The member count is tagged as an int, so it copies with the "0" integer format.
				case CSGlobals.TipoElemento.TEGRP:
					//proprietà gruppo--------------------------------------
					Group GrpEl = (Group) Elem;
					IList<ElementId> ariID = GrpEl.GetMemberIds();
					if (ariID!=null)
					{
						System.Windows.Forms.TreeNode nel = NodeCategoriaFamilyElem.Nodes.Add("Numero elementi:" + ariID.Count.ToString());
						RevitPropInfo rpicel = new RevitPropInfo();
						rpicel.objPValue = ariID.Count;
						nel.Tag = rpicel;	
					}
					break;
				case CSGlobals.TipoElemento.TESPATER://spazio funzionale
					break;
			}
			// Materials are appended last, under the element node, for every kind of element.
			AppendEntityMaterialsAreaVolume(ref NodeCategoriaFamilyElem, Elem);
		}

		/// <summary>
		/// Adds one "Materiale:" node whose tag is the Italian label for the structural material
		/// type. Values not listed in the switch add no node.
		/// </summary>
		private void NewMaterialElement(ref System.Windows.Forms.TreeNode NodeElem, Autodesk.Revit.DB.Structure.StructuralMaterialType Mat)
		{
			switch (Mat)
			{
				case StructuralMaterialType.PrecastConcrete:
					System.Windows.Forms.TreeNode nodeMaterial = NodeElem.Nodes.Add("Materiale: cemento prefabbricato");
					RevitPropInfo rpi = new RevitPropInfo();
					rpi.objPValue = "cemento prefabbricato";
					nodeMaterial.Tag = rpi;
					break;
				case StructuralMaterialType.Concrete:
					System.Windows.Forms.TreeNode nodeMaterial1 = NodeElem.Nodes.Add("Materiale: cemento");
					RevitPropInfo rpi1 = new RevitPropInfo();
					rpi1.objPValue = "cemento";
					nodeMaterial1.Tag = rpi1;
					break;
				case StructuralMaterialType.Other:
					System.Windows.Forms.TreeNode nodeMaterial2 = NodeElem.Nodes.Add("Materiale: altro");
					RevitPropInfo rpi2 = new RevitPropInfo();
					rpi2.objPValue = "altro";
					nodeMaterial2.Tag = rpi2;
					break;
				case StructuralMaterialType.Steel:
					System.Windows.Forms.TreeNode nodeMaterial3 = NodeElem.Nodes.Add("Materiale: acciaio");
					RevitPropInfo rpi3 = new RevitPropInfo();
					rpi3.objPValue = "acciaio";
					nodeMaterial3.Tag = rpi3;
					break;
				case StructuralMaterialType.Undefined:
					System.Windows.Forms.TreeNode nodeMaterial4 = NodeElem.Nodes.Add("Materiale: non definito");
					RevitPropInfo rpi4 = new RevitPropInfo();
					rpi4.objPValue = "non definito";
					nodeMaterial4.Tag = rpi4;
					break;
				case StructuralMaterialType.Wood:
					System.Windows.Forms.TreeNode nodeMaterial5 = NodeElem.Nodes.Add("Materiale: legno");
					RevitPropInfo rpi5 = new RevitPropInfo();
					rpi5.objPValue = "legno";
					nodeMaterial5.Tag = rpi5;
					break;
			}
		}

		/// <summary>
		/// Lists materials in two passes. Ordinary materials get area and volume; painted materials
		/// get area only. Values are converted from internal units to the document's area and
		/// volume display units. A material with an empty name or with all values zero gets no
		/// node.
		/// </summary>
		private void AppendEntityMaterialsAreaVolume(ref System.Windows.Forms.TreeNode NodeRoot, Element Elem)
		{
			Units units = CSGlobals.ActiveDocument.GetUnits();
			ForgeTypeId areaUnitId = units.GetFormatOptions(SpecTypeId.Area).GetUnitTypeId();
			ForgeTypeId volumeUnitId = units.GetFormatOptions(SpecTypeId.Volume).GetUnitTypeId();
			// Iterate through all element Material Ids
			//https://www.revitapidocs.com/2020/a7ed7a16-9f89-0a9d-bb32-273ff1cb42d8.htm
			ICollection<ElementId> oMatIds = Elem.GetMaterialIds(false/*oMatIds es materiales*/);
			foreach (ElementId CurMatID in oMatIds)
			{
				// Obtain the material element
				//https://www.revitapidocs.com/2020/319bef87-67f1-fb3d-0ffa-04053298bb6d.htm
				Element oMatElem = Elem.Document.GetElement(CurMatID);
				if (oMatElem!=null && !string.IsNullOrEmpty(oMatElem.Name))
				{
					// Prepare the element's Material output (nome + area + volume)
					////https://www.revitapidocs.com/2020/07366a03-574e-741d-ea98-461b90e315a0.htm
					double nTotalArea = Elem.GetMaterialArea(CurMatID/*es: materialId arg*/, false/*es: includePaints arg*/);
					//https://www.revitapidocs.com/2020/0b24ee65-e341-adc8-1b88-47d2eb805b2f.htm es: materialId arg
					double nTotalVolume = Elem.GetMaterialVolume(CurMatID/*es: materialId arg*/);
					// A node is created only when at least one value is non-zero; inside it, zero
					// values get no child.
					if (nTotalArea!=0 || nTotalVolume!=0)
					{
						System.Windows.Forms.TreeNode nodeMaterial = NodeRoot.Nodes.Add("Materiale "+ oMatElem.Name);
						if (nTotalArea!=0)
						{
							//qui si traduce l'area dalle unità interne a quelle selezionate e qui non ha senso il calcolo del grezzo!
							nTotalArea = CSGlobals.ConvertFromInternalUnits(nTotalArea, areaUnitId);
							System.Windows.Forms.TreeNode nodeArea = nodeMaterial.Nodes.Add("Area:" + nTotalArea.ToString());
							RevitPropInfo rpi = new RevitPropInfo();
							rpi.objPValue = nTotalArea;
							nodeArea.Tag = rpi;
						}
						if (nTotalVolume!=0)
						{
							//qui si traduce il volume dalle unità interne a quelle selezionate e non ha senso il calcolo del grezzo!
							nTotalVolume = CSGlobals.ConvertFromInternalUnits(nTotalVolume, volumeUnitId);
							System.Windows.Forms.TreeNode nodeVolume = nodeMaterial.Nodes.Add("Volume:" + nTotalVolume.ToString());
							RevitPropInfo rpi = new RevitPropInfo();
							rpi.objPValue = nTotalVolume;
							nodeVolume.Tag = rpi;
						}
					}
						
				}
			}
			//Nuovo codice - materiali colore superficie
			//https://www.revitapidocs.com/2020/39854c3b-2fbe-c701-368c-4c5f278c39f7.htm es: return same at Material parameters 
			oMatIds = Elem.GetMaterialIds(true/*oMatIds es paintedMaterials is true*/);//paintedMaterials==materiali colore superficie
			// The second pass queries painted materials, and the area call passes true to match.
			foreach (ElementId CurMatID in oMatIds)
			{
				// Obtain the material element
				//https://www.revitapidocs.com/2020/319bef87-67f1-fb3d-0ffa-04053298bb6d.htm
				Element oMatElem = Elem.Document.GetElement(CurMatID);
				if (oMatElem!=null && !string.IsNullOrEmpty(oMatElem.Name))
				{
					// Prepare the element's Material output (nome + area)
					////https://www.revitapidocs.com/2020/07366a03-574e-741d-ea98-461b90e315a0.htm
					double nTotalArea = Elem.GetMaterialArea(CurMatID/*es: materialId arg*/, true/*es: and second arg paintedMaterials is true!!!!*/);
					if (nTotalArea != 0)
					{
						System.Windows.Forms.TreeNode nodeMaterial = NodeRoot.Nodes.Add("Materiale dipinto "+ oMatElem.Name);
						if (nTotalArea!=0)
						{
							nTotalArea = CSGlobals.ConvertFromInternalUnits(nTotalArea, areaUnitId);
							System.Windows.Forms.TreeNode nodeArea = nodeMaterial.Nodes.Add("Area:" + nTotalArea.ToString());
							RevitPropInfo rpi = new RevitPropInfo();
							rpi.objPValue = nTotalArea;
							nodeArea.Tag = rpi;
						}
					}
						
				}
			}
		}
		/// <summary>
		/// Builds the whole tree between BeginUpdate and EndUpdate, so the control does not repaint
		/// per node. The finally block always ends the update and hides the progress bar, even when
		/// an error dialog was shown.
		/// </summary>
		private void SelectPropertyDlg_Load(object sender, System.EventArgs e)
		{
			// Begin control update
			treeParametri.BeginUpdate();
			try
			{
				// Without an active document or with an empty selection, the tree is left empty.
				if (CSGlobals.ActiveDocument!=null && CSGlobals.RevitSel.GetElementIds().Count > 0)
				{
					System.Collections.Generic.ICollection<ElementId> oSelSetIDs = CSGlobals.RevitSel.GetElementIds();
					int nNumSelectedElements = (oSelSetIDs!=null) ? oSelSetIDs.Count : 0;
					prgBar.Minimum = 0;
					prgBar.Value = 0;
					prgBar.Maximum = nNumSelectedElements;
					prgBar.Visible = true;

					_ListaLivelli.LoadListaLivelli(CSGlobals.ActiveDocument);
					_ListaFasi.LoadListaFasi(CSGlobals.ActiveDocument);

					// The top summary node holds the selection count as an int, so it copies as a
					// whole number.
					System.Windows.Forms.TreeNode node = treeParametri.Nodes.Add("Elementi selezionati: " + nNumSelectedElements.ToString());
					RevitPropInfo rpi = new RevitPropInfo();
					rpi.objPValue = nNumSelectedElements;
					node.Tag = rpi;	

					// Two separate reads of the document's area and volume settings; after the
					// loop, areaSettings gets ComputeVolumes set to false when oldSettings had it
					// off.
					AreaVolumeSettings areaSettings = AreaVolumeSettings.GetAreaVolumeSettings(CSGlobals.ActiveDocument);
					AreaVolumeSettings oldSettings = AreaVolumeSettings.GetAreaVolumeSettings(CSGlobals.ActiveDocument);
					foreach (ElementId IterObjectID in oSelSetIDs)
					{
						Element eleAll = CSGlobals.ActiveDocument.GetElement(IterObjectID);
						System.Windows.Forms.Application.DoEvents();
						
						if (eleAll!=null)
						{
							// A failure on one element is swallowed, so the remaining elements are
							// still added. The elements before it keep whatever nodes they already
							// added.
							try
							{
								NewTreeElement(eleAll);
							}
							catch (Exception ex)
							{

							}
						}
						// Advanced for every id, including ids whose element is null, so the bar
						// reaches its Maximum.
						prgBar.Value++;
					}
					if (!oldSettings.ComputeVolumes)
						areaSettings.ComputeVolumes = false;
				}
			}
			catch (System.Exception ex)
			{
				// Create a TaskDialog object
				Autodesk.Revit.UI.TaskDialog taskDialog = new Autodesk.Revit.UI.TaskDialog("Proprietà elemento");
				// Configure the TaskDialog
				taskDialog.MainInstruction = "Proprietà elemento";
				taskDialog.MainContent = "Si è verificato un errore ricavando le proprietà degli oggetti selezionati:\r\n" + ex.Message;
				taskDialog.Show();
			}
			finally
			{
				treeParametri.EndUpdate();
				prgBar.Visible = false;
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Releases the designer's component container only on explicit disposal, then lets the
			// base Form dispose its controls.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Codice generato da Progettazione Windows Form
		/// <summary>
		/// Metodo necessario per il supporto della finestra di progettazione. Non modificare
		/// il contenuto del metodo con l'editor di codice.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPropertyDlg));
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.treeParametri = new System.Windows.Forms.TreeView();
			this.prgBar = new System.Windows.Forms.ProgressBar();
			this.btnCopia = new System.Windows.Forms.Button();
			this.btnChiudi = new System.Windows.Forms.Button();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(176, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Proprietà della selezione corrente:";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(400, 58);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 14;
			this.pictureBox1.TabStop = false;
			// 
			// treeParametri
			// 
			this.treeParametri.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.treeParametri.FullRowSelect = true;
			this.treeParametri.Location = new System.Drawing.Point(8, 88);
			this.treeParametri.Name = "treeParametri";
			this.treeParametri.Size = new System.Drawing.Size(407, 200);
			this.treeParametri.TabIndex = 1;
			this.treeParametri.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.treeParametri_MouseDoubleClick);
			this.treeParametri.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeParametri_AfterSelect);
			this.treeParametri.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeParametri_ItemDrag);
			// 
			// prgBar
			// 
			this.prgBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.prgBar.Location = new System.Drawing.Point(8, 320);
			this.prgBar.Name = "prgBar";
			this.prgBar.Size = new System.Drawing.Size(231, 8);
			this.prgBar.TabIndex = 4;
			this.prgBar.Visible = false;
			// 
			// btnCopia
			// 
			this.btnCopia.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCopia.Enabled = false;
			this.btnCopia.Location = new System.Drawing.Point(251, 296);
			this.btnCopia.Name = "btnCopia";
			this.btnCopia.Size = new System.Drawing.Size(75, 23);
			this.btnCopia.TabIndex = 2;
			this.btnCopia.Text = "Copia";
			this.btnCopia.Click += new System.EventHandler(this.btnCopia_Click);
			// 
			// btnChiudi
			// 
			this.btnChiudi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnChiudi.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnChiudi.Location = new System.Drawing.Point(339, 296);
			this.btnChiudi.Name = "btnChiudi";
			this.btnChiudi.Size = new System.Drawing.Size(75, 23);
			this.btnChiudi.TabIndex = 3;
			this.btnChiudi.Text = "Chiudi";
			this.btnChiudi.Click += new System.EventHandler(this.btnChiudi_Click);
			// 
			// pictureBox2
			// 
			this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(371, 0);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(51, 58);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox2.TabIndex = 15;
			this.pictureBox2.TabStop = false;
			// 
			// SelectPropertyDlg
			// 
			this.AcceptButton = this.btnCopia;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.btnChiudi;
			this.ClientSize = new System.Drawing.Size(423, 334);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.treeParametri);
			this.Controls.Add(this.prgBar);
			this.Controls.Add(this.btnCopia);
			this.Controls.Add(this.btnChiudi);
			this.Controls.Add(this.pictureBox2);
			this.MinimumSize = new System.Drawing.Size(330, 300);
			this.Name = "SelectPropertyDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Copia Proprietà";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.SelectPropertyDlg_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
