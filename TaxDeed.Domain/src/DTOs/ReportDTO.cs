/*
 * Carries a report definition, its parameter list and a UI selection state, maps them to and from
 * the Report and ReportParameter entities, and reads and writes them as XML.
 * GetDTOFromDomainEntity and GetDomainEntityFromDTO copy the same scalar fields in opposite
 * directions and rebuild the parameter list one entry at a time in source order. Selected raises
 * PropertyChanged, and CodeAndDescription is computed on each read. XML output goes through the
 * shared Serializer, and SaveToXML stages the text in a temp file before moving it to the target.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer;

namespace TaxDeed.Domain.DTOs
{
        /// <summary>
        /// Implements INotifyPropertyChanged, but only the Selected setter raises the event, so
        /// changing any other property sends no notification to bound views.
        /// </summary>
        public class ReportDTO : INotifyPropertyChanged
        {
            #region Public Properties

                        public long Id { get; set; }
                        public string Code { get; set; }
                        public string Description { get; set; }
                        public string ReportType { get; set; }
                        public string ReportText { get; set; }
                        public string ReportGroup { get; set; }
                        public string RightName { get; set; }
                        public string ProgramControl { get; set; }
                        public long CreateByUserId { get; set; }
                        public System.DateTime CreateDate { get; set; }
                        public long? ModifyByUserId { get; set; }
                        public System.DateTime? ModifyDate { get; set; }
                        public bool? Active { get; set; }
                        public bool? RequireMailNumbers { get; set; }
                        public bool? SurplusMailing { get; set; }
                        public bool? StampImage { get; set; }
                        public bool? MailIntegrationOncePerAuction { get; set; }
                        public bool? MailIntegrationRegularMail { get; set; }
                        public bool? MailIntegrationCertifiedMail { get; set; }
                        public bool? MailIntegrationForeignMail { get; set; }

            /// <summary>
            /// Neither mapping method copies CrystalReport. It is null on a DTO from
            /// GetDTOFromDomainEntity and is not carried into the Report built by
            /// GetDomainEntityFromDTO.
            /// </summary>
            public byte[] CrystalReport { get; set; }

            /// <summary>
            /// This event is null until a listener subscribes. The Selected setter uses ?. so that
            /// setting the property with no subscribers only stores the value.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Backing field for Selected. The mapping methods do not set it, so a mapped object
            /// starts as false.
            /// </summary>
            private bool _selected;

            /// <summary>
            /// Built on every read from Code and Description. C# concatenation treats null as
            /// empty, so Code "R1" and Description "Tax roll" give "R1 - Tax roll", and a null Code
            /// gives " - Tax roll".
            /// </summary>
            public string CodeAndDescription
            {
                get { return this.Code + " - " + this.Description; }
            }
            public bool Selected
            {
                get { return _selected; }
                set
                {
                    _selected = value;
                    // Raises the event on every set, even when the value is unchanged. The
                    // property name is passed as a string literal, so renaming the property means
                    // updating this argument too, or bindings on Selected stop refreshing.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
                }
            }
        #endregion
        #region Collections

            /// <summary>
            /// Created empty in the constructor, because GetDTOFromDomainEntity appends to it and
            /// needs it non-null before its loop.
            /// </summary>
            public List<ReportParameterDTO> ReportParameters { get; set; }

        #endregion

        #region Constructors

            public ReportDTO()
            {
                this.ReportParameters = new List<ReportParameterDTO>();
            }

        #endregion

        #region Mapping Entity <-> DTO

            /// <summary>
            /// Copies each scalar field of item, then creates one ReportParameterDTO for each entry
            /// of item.ReportParameters in the same order, so a report with two parameters yields a
            /// DTO with two. A null item or a null ReportParameters collection throws
            /// NullReferenceException.
            /// </summary>
            public static ReportDTO GetDTOFromDomainEntity(Report item)
            {
                ReportDTO dtoItem = new ReportDTO();
                             dtoItem.Id = item.Id; 
                             dtoItem.Code = item.Code;                             dtoItem.Description = item.Description;                             dtoItem.ReportType = item.ReportType;                             dtoItem.ReportText = item.ReportText;                             dtoItem.ReportGroup = item.ReportGroup;                             dtoItem.RightName = item.RightName;                             dtoItem.ProgramControl = item.ProgramControl;                             dtoItem.CreateByUserId = item.CreateByUserId;                             dtoItem.CreateDate = item.CreateDate;                             dtoItem.ModifyByUserId = item.ModifyByUserId;                             dtoItem.ModifyDate = item.ModifyDate;                             dtoItem.Active = item.Active;                             dtoItem.RequireMailNumbers = item.RequireMailNumbers;                             dtoItem.SurplusMailing = item.SurplusMailing;                             dtoItem.StampImage = item.StampImage;                             dtoItem.MailIntegrationOncePerAuction = item.MailIntegrationOncePerAuction;                             dtoItem.MailIntegrationRegularMail = item.MailIntegrationRegularMail;                             dtoItem.MailIntegrationCertifiedMail = item.MailIntegrationCertifiedMail;                             dtoItem.MailIntegrationForeignMail = item.MailIntegrationForeignMail; 

            foreach (var childItem in item.ReportParameters)
                {
                    ReportParameterDTO dtoChildItem = new ReportParameterDTO();
                                 dtoChildItem.Id = childItem.Id; 
                                 // Parameter fields are copied inline, so a field added to
                                 // ReportParameter or ReportParameterDTO needs an assignment here
                                 // and in the reverse loop in GetDomainEntityFromDTO.
                                 dtoChildItem.ReportId = childItem.ReportId;                                 dtoChildItem.Parameter = childItem.Parameter;                                 dtoChildItem.Prompt = childItem.Prompt;                                 dtoChildItem.ParameterType = childItem.ParameterType;                                 dtoChildItem.Required = childItem.Required;                                 dtoChildItem.ComboListValue = childItem.ComboListValue;                                 dtoChildItem.DefaultValue = childItem.DefaultValue;                                 dtoChildItem.CreateByUserId = childItem.CreateByUserId;                                 dtoChildItem.CreateDate = childItem.CreateDate;                                 dtoChildItem.ModifyByUserId = childItem.ModifyByUserId;                                 dtoChildItem.ModifyDate = childItem.ModifyDate; 
                    dtoItem.ReportParameters.Add(dtoChildItem);
                }
                return dtoItem;
            }

            /// <summary>
            /// Reverses GetDTOFromDomainEntity over the same field set, so a Report mapped to a DTO
            /// and back keeps every copied value. Parameters are appended to ReportParameters on
            /// the new Report, so that list must be non-null right after construction.
            /// </summary>
            public static Report GetDomainEntityFromDTO(ReportDTO item)
            {
                Report domainEntity =  new Report();
                    domainEntity.Id = item.Id; 
                    domainEntity.Code = item.Code;                    domainEntity.Description = item.Description;                    domainEntity.ReportType = item.ReportType;                    domainEntity.ReportText = item.ReportText;                    domainEntity.ReportGroup = item.ReportGroup;                    domainEntity.RightName = item.RightName;                    domainEntity.ProgramControl = item.ProgramControl;                    domainEntity.CreateByUserId = item.CreateByUserId;                    domainEntity.CreateDate = item.CreateDate;                    domainEntity.ModifyByUserId = item.ModifyByUserId;                    domainEntity.ModifyDate = item.ModifyDate;                    domainEntity.Active = item.Active;                    domainEntity.RequireMailNumbers = item.RequireMailNumbers;                    domainEntity.SurplusMailing = item.SurplusMailing;                    domainEntity.StampImage = item.StampImage;                    domainEntity.MailIntegrationOncePerAuction = item.MailIntegrationOncePerAuction;                    domainEntity.MailIntegrationRegularMail = item.MailIntegrationRegularMail;                    domainEntity.MailIntegrationCertifiedMail = item.MailIntegrationCertifiedMail;                    domainEntity.MailIntegrationForeignMail = item.MailIntegrationForeignMail; 

                foreach (var childItem in item.ReportParameters)
                {
                    ReportParameter domainChildEntity =  new ReportParameter();
                        domainChildEntity.Id = childItem.Id; 
                        domainChildEntity.ReportId = childItem.ReportId;                        domainChildEntity.Parameter = childItem.Parameter;                        domainChildEntity.Prompt = childItem.Prompt;                        domainChildEntity.ParameterType = childItem.ParameterType;                        domainChildEntity.Required = childItem.Required;                        domainChildEntity.ComboListValue = childItem.ComboListValue;                        domainChildEntity.DefaultValue = childItem.DefaultValue;                        domainChildEntity.CreateByUserId = childItem.CreateByUserId;                        domainChildEntity.CreateDate = childItem.CreateDate;                        domainChildEntity.ModifyByUserId = childItem.ModifyByUserId;                        domainChildEntity.ModifyDate = childItem.ModifyDate; 
                    domainEntity.ReportParameters.Add(domainChildEntity);
                }
                return domainEntity;
            }

        #endregion

        #region Xml Serialization / Deserialization

            public string ToXML()
            {
                // Passes the runtime type, so an instance of a derived class is serialized as its
                // own class.
                return Serializer.SerializeResponse(this, this.GetType());
            }

            /// <summary>
            /// Writes to a fresh temp file, then moves it into place, so the target path only ever
            /// receives a fully written file. An old file at the target is replaced.
            /// </summary>
            public void SaveToXML(string file)
            {
                string xmlString = ToXML();
                string tempPath = Path.GetTempFileName();
                File.WriteAllText(tempPath, xmlString);
                // The two-argument File.Move throws if the destination exists, so the old file is
                // deleted first. File.Delete raises no error when the file is absent, so the first
                // save to a path also works.
                File.Delete(file);
                File.Move(tempPath, file);
                File.Delete(tempPath);
            }

            public static ReportDTO LoadXML(string xml)
            {
                 return Serializer.DeserializeResponse<ReportDTO>(xml);
            }

            public static ReportDTO LoadXMLFromFile(string file)
            {
                 // Reads the file fully as text and deserializes it. A missing file throws
                 // FileNotFoundException, and a file saved by SaveToXML loads back as a ReportDTO.
                 return Serializer.DeserializeResponse<ReportDTO>(File.ReadAllText(file));
            }

        #endregion
    }
}
