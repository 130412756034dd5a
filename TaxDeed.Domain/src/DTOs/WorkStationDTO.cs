/*
 * Mirrors the WorkStation entity as a flat DTO that holds login, machine, operating system,
 * hardware, logon-time and audit details. All thirty-four properties are copied across in each
 * direction. Measures such as memory and disk space are stored as strings, so no unit or number
 * format is enforced here. The DTO converts to XML through the shared Serializer, saves to a file
 * by way of a temp file, and loads back from XML text or a file.
 */
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;
using System.IO;

namespace TaxDeed.Domain.DTOs
{
    public class WorkStationDTO
    {
        public WorkStationDTO()
        {
        }

        public long Id { get; set; }

        /// <summary>
        /// Nullable, so a record may carry no application login. Both mappers copy the value as it
        /// is, null included.
        /// </summary>
        public long? ApplicationLoginID { get; set; }

        public string ApplicationLoginUser { get; set; }

        public string ApplicationLoginFullName { get; set; }

        public string ApplicationVersion { get; set; }

        public string WorkstationName { get; set; }

        public string NetworkDomain { get; set; }

        public string NetworkLogin { get; set; }

        public string OSName { get; set; }

        public string OSEdition { get; set; }

        public string OSServicePack { get; set; }

        public string OSVersion { get; set; }

        /// <summary>
        /// OSBits, ProcessorBits and ProgramBits are separate strings, so each is stored on its own
        /// and none is parsed or checked against the others here.
        /// </summary>
        public string OSBits { get; set; }

        public string ProcessorBits { get; set; }

        public string ProgramBits { get; set; }

        public string NETFrameWorkVersion { get; set; }

        public string ScreenResolution { get; set; }

        /// <summary>
        /// AvailableMemory and TotalMemory are strings, like the memory-usage and disk-space fields
        /// below them. Any comparison or arithmetic on them needs the caller to parse the text
        /// first.
        /// </summary>
        public string AvailableMemory { get; set; }

        public string TotalMemory { get; set; }

        public string InstallPath { get; set; }

        public string ApplicationMemoryUsage { get; set; }

        public string TotalHardDriveSpace { get; set; }

        public string AvailableHardDriveSpace { get; set; }

        /// <summary>
        /// The three logon timestamps are nullable, so null means no time was recorded, which is
        /// distinct from any actual date.
        /// </summary>
        public System.DateTime? FirstLogon { get; set; }

        public System.DateTime? LastLogon { get; set; }

        public System.DateTime? LastLogoff { get; set; }

        /// <summary>
        /// A bool? has three states: true, false and null, where null means not recorded. All three
        /// are copied through unchanged.
        /// </summary>
        public bool? LoggedOn { get; set; }

        public long CreateByUserId { get; set; }

        public System.DateTime CreateDate { get; set; }

        public long? ModifyByUserId { get; set; }

        public System.DateTime? ModifyDate { get; set; }

        public string CrystalViewerVersion { get; set; }

        public string CPU { get; set; }

        public string GraphicsCard { get; set; }

        public static WorkStationDTO GetDTOFromDomainEntity(WorkStation item)
        {
            // Every property is copied by plain assignment. Strings end up shared with the entity,
            // which is harmless because strings are immutable.
            WorkStationDTO dto = new WorkStationDTO();

            dto.Id = item.Id;
            dto.ApplicationLoginID = item.ApplicationLoginID;
            dto.ApplicationLoginUser = item.ApplicationLoginUser;
            dto.ApplicationLoginFullName = item.ApplicationLoginFullName;
            dto.ApplicationVersion = item.ApplicationVersion;
            dto.WorkstationName = item.WorkstationName;
            dto.NetworkDomain = item.NetworkDomain;
            dto.NetworkLogin = item.NetworkLogin;
            dto.OSName = item.OSName;
            dto.OSEdition = item.OSEdition;
            dto.OSServicePack = item.OSServicePack;
            dto.OSVersion = item.OSVersion;
            dto.OSBits = item.OSBits;
            dto.ProcessorBits = item.ProcessorBits;
            dto.ProgramBits = item.ProgramBits;
            dto.NETFrameWorkVersion = item.NETFrameWorkVersion;
            dto.ScreenResolution = item.ScreenResolution;
            dto.AvailableMemory = item.AvailableMemory;
            dto.TotalMemory = item.TotalMemory;
            dto.InstallPath = item.InstallPath;
            dto.ApplicationMemoryUsage = item.ApplicationMemoryUsage;
            dto.TotalHardDriveSpace = item.TotalHardDriveSpace;
            dto.AvailableHardDriveSpace = item.AvailableHardDriveSpace;
            dto.FirstLogon = item.FirstLogon;
            dto.LastLogon = item.LastLogon;
            dto.LastLogoff = item.LastLogoff;
            dto.LoggedOn = item.LoggedOn;
            dto.CreateByUserId = item.CreateByUserId;
            dto.CreateDate = item.CreateDate;
            dto.ModifyByUserId = item.ModifyByUserId;
            dto.ModifyDate = item.ModifyDate;
            dto.CrystalViewerVersion = item.CrystalViewerVersion;
            dto.CPU = item.CPU;
            dto.GraphicsCard = item.GraphicsCard;

            return dto;
        }

        public static WorkStation GetDomainEntityFromDTO(WorkStationDTO item)
        {
            // Assigns the same thirty-four properties in the same order as GetDTOFromDomainEntity.
            // A line missing from either method shows up when the two are compared side by side.
            WorkStation entity = new WorkStation();

            entity.Id = item.Id;
            entity.ApplicationLoginID = item.ApplicationLoginID;
            entity.ApplicationLoginUser = item.ApplicationLoginUser;
            entity.ApplicationLoginFullName = item.ApplicationLoginFullName;
            entity.ApplicationVersion = item.ApplicationVersion;
            entity.WorkstationName = item.WorkstationName;
            entity.NetworkDomain = item.NetworkDomain;
            entity.NetworkLogin = item.NetworkLogin;
            entity.OSName = item.OSName;
            entity.OSEdition = item.OSEdition;
            entity.OSServicePack = item.OSServicePack;
            entity.OSVersion = item.OSVersion;
            entity.OSBits = item.OSBits;
            entity.ProcessorBits = item.ProcessorBits;
            entity.ProgramBits = item.ProgramBits;
            entity.NETFrameWorkVersion = item.NETFrameWorkVersion;
            entity.ScreenResolution = item.ScreenResolution;
            entity.AvailableMemory = item.AvailableMemory;
            entity.TotalMemory = item.TotalMemory;
            entity.InstallPath = item.InstallPath;
            entity.ApplicationMemoryUsage = item.ApplicationMemoryUsage;
            entity.TotalHardDriveSpace = item.TotalHardDriveSpace;
            entity.AvailableHardDriveSpace = item.AvailableHardDriveSpace;
            entity.FirstLogon = item.FirstLogon;
            entity.LastLogon = item.LastLogon;
            entity.LastLogoff = item.LastLogoff;
            entity.LoggedOn = item.LoggedOn;
            entity.CreateByUserId = item.CreateByUserId;
            entity.CreateDate = item.CreateDate;
            entity.ModifyByUserId = item.ModifyByUserId;
            entity.ModifyDate = item.ModifyDate;
            entity.CrystalViewerVersion = item.CrystalViewerVersion;
            entity.CPU = item.CPU;
            entity.GraphicsCard = item.GraphicsCard;

            return entity;
        }

        public string ToXML()
        {
            return Serializer.SerializeResponse(this, this.GetType());
        }

        /// <summary>
        /// The XML is written to a temp file first and then moved, so the target holds either the
        /// old state or the full new text. Replaces the target if it exists.
        /// </summary>
        public void SaveToXML(string file)
        {
            string results = ToXML();
            // Path.GetTempFileName creates an empty uniquely named file that WriteAllText then
            // overwrites.
            string fileTemp = Path.GetTempFileName();
            File.WriteAllText(fileTemp, results);
            // The old target is deleted first because the two-argument File.Move throws if the
            // destination exists. Deleting a missing file is not an error, so a first save works.
            File.Delete(file);
            File.Move(fileTemp, file);
            File.Delete(fileTemp);
        }

        /// <summary>
        /// Converts xml to a WorkStationDTO object.
        /// </summary>
        public static WorkStationDTO LoadXML(string xml)
        {
            // Returns whatever the shared Serializer builds from the XML text, typically text
            // produced earlier by ToXML.
            return Serializer.DeserializeResponse<WorkStationDTO>(xml);
        }

        public static WorkStationDTO LoadXMLFromFile(string file)
        {
            return LoadXML(File.ReadAllText(file));
        }
    }
}
