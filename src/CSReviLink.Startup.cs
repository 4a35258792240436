/*
 * OnStartup publishes this instance and the application through CSGlobals, sets the Italian
 * culture, and builds the ribbon: a Mosaico panel with one push button per command and a Utilità
 * panel with the total box and the cost toggle button. It then subscribes to Revit's document,
 * view, idling and export events, registers the modification updater and tells the message
 * component that startup has run. AddPushButton ties each button to a command class, which also
 * serves as the class that decides whether the button is enabled.
 */
using Autodesk.Revit.UI;
using System;
using System.Globalization;

namespace ReviLink2k25n
{
    public partial class CSReviLink
    {
        /// <summary>
        /// Metodo associato all'avvio di Revit.
        /// </summary>
        /// <param name="application">Oggetto UIControlledApplication.</param>
        public Result OnStartup(UIControlledApplication application)
        {
            // CSGlobals.RL must be set before any updater runs, because
            // CSModificationUpdater.Execute calls OnFileWatchedDeleted through it.
            CSGlobals.RL = this;
            CSGlobals.UIControlledApp = application;
            // The add-in's text is Italian and the ribbon total is a currency.
            Culture = new CultureInfo("it-IT");

            //Crea il nastro con un pulsante per ogni comando
            application.CreateRibbonTab(_tabRemoName);
            // Buttons show in the order they are added, so this sequence is the order the user
            // sees; each one takes its command's class name as its internal name, so every command
            // can appear only once on the panel.
            RibbonPanel panelMosaico = application.CreateRibbonPanel(_tabRemoName, "Mosaico");
            AddPushButton(panelMosaico, typeof(CSCmdInit), "Inizializza");
            AddPushButton(panelMosaico, typeof(CSCmdMosaico), "Lancia Mosaico");
            AddPushButton(panelMosaico, typeof(CSCmdOpzioni), "Opzioni");
            AddPushButton(panelMosaico, typeof(CSCmdAssocia), "Assegna");
            AddPushButton(panelMosaico, typeof(CSCmdElemsReport), "Elementi collegati");
            AddPushButton(panelMosaico, typeof(CSCmdCopia), "Copia proprietà");
            AddPushButton(panelMosaico, typeof(CSCmdConvertFrm), "Aggiorna formule");
            AddPushButton(panelMosaico, typeof(CSCmdParametri), "Parametri Mosaico");
            AddPushButton(panelMosaico, typeof(CSCmdGeneraCmpCnt), "Genera computo");
            AddPushButton(panelMosaico, typeof(CSCmdGeneraCap), "Genera capitolato");
            AddPushButton(panelMosaico, typeof(CSCmdGeneraSic), "Genera sicurezza");
            AddPushButton(panelMosaico, typeof(CSCmdGeneraMan), "Genera manutenzione");
            AddPushButton(panelMosaico, typeof(CSCmdExportQS), "Esporta QS");
            AddPushButton(panelMosaico, typeof(CSCmdImportQS), "Importa QS");
            AddPushButton(panelMosaico, typeof(CSCmdExportXlsx), "Esporta Xlsx");
            AddPushButton(panelMosaico, typeof(CSCmdGenera), "Rigenera");

            // The idle handler finds the total box by the panel name "Utilità" and the item name
            // "Importo totale".
            RibbonPanel panelUtilita = application.CreateRibbonPanel(_tabRemoName, "Utilità");
            // EnterPressed fires when the user presses Enter inside this box.
            Autodesk.Revit.UI.TextBox ctrlImporto = panelUtilita.AddItem(new TextBoxData("Importo totale")) as Autodesk.Revit.UI.TextBox;
            ctrlImporto.EnterPressed += ctrlImporto_EnterPressed;
            // The button is kept in a field so that ParametroCostoToggle can reach it; the toggle
            // is called next with false, which matches the "Off" label.
            _buttonUpdateParametroMosaicoCosto = AddPushButton(panelUtilita, typeof(CSCmdParametroCosto), "Mosaico-Costo\nOff");
            ParametroCostoToggle(false);

            //Aggiunge i binding agli eventi
            application.ControlledApplication.DocumentOpened += OnDocumentOpenedRevilink;
            application.ControlledApplication.DocumentClosing += OnDocumentClosingRevilink;
            application.ControlledApplication.DocumentClosed += OnDocumentClosedRevilink;
            application.ControlledApplication.DocumentCreated += OnDocumentCreatedRevilink;
            application.ControlledApplication.DocumentChanged += OnDocumentChangedRevilink;
            application.Idling += RevilinkIdlingEvent;
            application.ViewActivated += OnViewActivatedRevilink;
            application.ControlledApplication.DocumentSavingAs += OnDocumentSavingAsRevilink;
            application.ControlledApplication.DocumentSavedAs += OnDocumentSavedAsRevilink;
            application.ControlledApplication.FileExporting += ControlledApplication_FileExporting;

            // The updater comes after the event bindings and the globals above, and its Execute
            // ends a pending Mosaico wait once a protected element is changed or deleted.
            InitModificationUpdater();
            _ReviMessage.OnReviLinkStartup();
            return Result.Succeeded;
        }

        /// <summary>
        /// Aggiunge al pannello il pulsante di un comando, che è anche la sua classe di disponibilità.
        /// </summary>
        private PushButton AddPushButton(RibbonPanel panel, Type cmdType, string text)
        {
            // For CSCmdInit the internal name is "CSCmdInit", and when the button is clicked Revit
            // loads the class named by FullName from ExecutingAssemblyPath.
            PushButtonData data = new PushButtonData(cmdType.Name, text, ExecutingAssemblyPath, cmdType.FullName);
            // Revit asks this class whether the button is enabled, so every command type passed
            // here must also implement IExternalCommandAvailability.
            data.AvailabilityClassName = cmdType.FullName;
            return panel.AddItem(data) as PushButton;
        }
    }
}
