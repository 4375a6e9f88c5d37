/*
 * Declares what a module that uses face clients reports to the Face module: its code, whether
 * groups are listed, three visibility flags, and the ids of its client groups and clients.
 */
using Zalvotia.Ics.Face.Web.Units;

namespace Zalvotia.Ics.Face.Units
{
    /// <summary>What a module that uses face clients tells the Face module.</summary>
    public interface IFaceModuleProvider
    {
        string ModuleCode { get; }
        bool ShowGroupList { get; }
        Task<FaceModuleOptionsSettings> GetSettingsAsync();
        Task<List<Guid>> GetClientGroupIdListAsync();
        Task<List<Guid>> GetClientListAsync();
    }
}

namespace Zalvotia.Ics.Face.Web.Units
{
    public class FaceModuleOptionsSettings
    {
        public bool TemperatureVisible { get; set; }
        public bool HealthVisible { get; set; }
        public bool KQExportVisible { get; set; }
    }
}
