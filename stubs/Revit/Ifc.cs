// Stand-in for the Revit API (RevitAPI.dll): the IFC exporter service interfaces the add-in implements.
using System;

namespace Autodesk.Revit.DB.ExternalService
{
    public class ExternalServiceId
    {
        public ExternalServiceId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
    }

    public interface IExternalServer
    {
        string GetDescription();
        string GetName();
        Guid GetServerId();
        ExternalServiceId GetServiceId();
        string GetVendorId();
    }
}

namespace Autodesk.Revit.DB.IFC
{
    /// <summary>
    /// Empty here, unlike Revit's ExporterIFC, which carries export state and methods.
    /// </summary>
    public class ExporterIFC { internal ExporterIFC() { } }

    public interface IExporterIFC : ExternalService.IExternalServer
    {
        void ExportIFC(Document document, ExporterIFC exporterIFC, View filterView);
    }
}
