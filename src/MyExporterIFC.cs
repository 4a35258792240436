/*
 * Receives the ExporterIFC object passed to ExportIFC and keeps it, so other code can read it
 * through the property after an export has run. Only ExportIFC does any work, while each
 * identification member throws NotImplementedException.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.IFC;
using System;

namespace ReviLink2k25n
{
    public class MyExporterIFC : IExporterIFC
    {
        
        /// <summary>
        /// Null until ExportIFC has been called. Each later call replaces the stored exporter.
        /// </summary>
        private ExporterIFC _exporterIFC;

        /// <summary>
        /// Exporter IFC.
        /// </summary>
        public ExporterIFC ExporterIFC
        {
            get { return _exporterIFC; }
        }


        /// <summary>
        /// Implementation of IExporterIFC.ExportIFC().
        /// </summary>
        public void ExportIFC(Document document, ExporterIFC exporter, Autodesk.Revit.DB.View filterView)
        {
            _exporterIFC = exporter;
        }

        public string GetDescription()
        {
            throw new NotImplementedException();
        }

        public string GetName()
        {
            throw new NotImplementedException();
        }

        public Guid GetServerId()
        {
            throw new NotImplementedException();
        }

        public ExternalServiceId GetServiceId()
        {
            throw new NotImplementedException();
        }

        public string GetVendorId()
        {
            throw new NotImplementedException();
        }
    }
}
