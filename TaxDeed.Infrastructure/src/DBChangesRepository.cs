/*
 * Upgrades and seeds the database behind an IDBContext. MakeDBChanges reads the stored version,
 * calls a public UpdateToVersionN method found by reflection for each newer version, and records
 * progress after each step that succeeds. Fee and report definitions are read from embedded XML
 * resources, turned into domain entities through their DTOs, matched to existing rows by trimmed,
 * case-insensitive codes, and then added or modified before a save. Report file bytes go to
 * whoever subscribes to ReportFileSaved. Most other members build raw T-SQL by concatenation,
 * double single quotes through SqlEscape and run it through ExecuteSQL, so they all share the one
 * context held in _dbContext.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.IO;
using System.Reflection;


using System.Collections.Generic;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.UnitofWork;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;



namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Serves queries, raw SQL, entity sets and saves, and is also handed out as the unit of
        /// work.
        /// </summary>
        private IDBContext _dbContext;
        private Int64 _loggedinUserId;
        /// <summary>
        /// Cache behind Settings, filled on first read and kept for the life of this instance, so
        /// settings added or changed later through this class are not seen in it.
        /// </summary>
        private Setting.Retriever _retriever;

        /// <summary>
        /// Raised by SaveReportFile with the target folder, the file name and the report bytes;
        /// with no subscriber, nothing is written but the save is still logged.
        /// </summary>
        public event SaveReportFileEventHandler ReportFileSaved;

        
        public DBChangesRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }


        /// <summary>
        /// Returns the same context typed as IUnitofWork, so a commit made through it covers the
        /// entity changes made here.
        /// </summary>
        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }


        public void Init(Int64 loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }


        #region Core DB Methods
        /// <summary>
        /// Both sides are normalized with NullSafeTrimToLower before comparing, so differences in
        /// case and surrounding spaces don't count.
        /// </summary>
        public Boolean IsCounty(string county)
        {
            return GetSettingValue("Countyname").NullSafeTrimToLower()== county.NullSafeTrimToLower();
        }


        public Boolean IsStateofCounty(string state)
        {
            return GetSettingValue("Countystate").NullSafeTrimToLower() == state.NullSafeTrimToLower();
        }



        /// <summary>
        /// The key is escaped before it goes into the literal; when no row matches, GetStringValue
        /// gives null and NullSafeTrim is applied to that.
        /// </summary>
        public string GetSettingValue(string key)
        {
            string sql = "select settingvalue from setting where settingkey='" + SqlEscape(key) + "'";
            return GetStringValue(sql).NullSafeTrim();
        }


        /// <summary>
        /// Null becomes an empty string, and each quote is doubled so it stays inside a T-SQL
        /// literal: O'Brien becomes O''Brien.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return (value ?? "").Replace("'", "''");
        }


        /// <summary>
        /// Returns the first column of the first row, or null when the query returns no rows.
        /// </summary>
        public string GetStringValue(string sql)
        {

            return _dbContext.DataBase.SqlQuery<string>(sql).FirstOrDefault();
        }

        /// <summary>
        /// With no rows this returns 0, which can't be told apart from a stored 0.
        /// </summary>
        public Int64 GetLongValue(string sql)
        {

            return _dbContext.DataBase.SqlQuery<Int64>(sql).FirstOrDefault();
        }


        /// <summary>
        /// Like GetLongValue, an empty result gives 0.
        /// </summary>
        public Int32 GetIntValue(string sql)
        {

            return _dbContext.DataBase.SqlQuery<Int32>(sql).FirstOrDefault();
        }

        /// <summary>
        /// An empty result gives false.
        /// </summary>
        public bool GetBoolValue(string sql)
        {

            return _dbContext.DataBase.SqlQuery<bool>(sql).FirstOrDefault();
        }


        /// <summary>
        /// An empty result gives DateTime.MinValue.
        /// </summary>
        public DateTime GetDateTimeValue(string sql)
        {

            return _dbContext.DataBase.SqlQuery<DateTime>(sql).FirstOrDefault();
        }



        /// <summary>
        /// Every statement built in this class runs through here, using the context's long-running
        /// execution path.
        /// </summary>
        public void ExecuteSQL(string sql)
        {
            _dbContext.ExecuteLongSQL(sql);
        }


        /// <summary>
        /// VersionInfo is read as a single-row table; top 1 has no ORDER BY, so with several rows
        /// the server picks one.
        /// </summary>
        public String GetstringDBVersion()
        {
            return GetStringValue("select top 1 dbversion from VersionInfo");
        }


        /// <summary>
        /// A null or non-numeric version parses to 0, which makes MakeDBChanges start at version 1;
        /// "590" gives 590.
        /// </summary>
        public Int64 GetDBVersion()
        {
            string sVersion = GetstringDBVersion();
            Int64 iVersion = 0;
            Int64.TryParse(sVersion, out iVersion);
            return iVersion;
        }


        /// <summary>
        /// Runs each pending upgrade step in order and returns false if one reports failure.
        /// Example: stored version 590 and domainVersion 593 call UpdateToVersion591, 592 and 593,
        /// and VersionInfo is set after each one. Every version in the range needs a public method
        /// with exactly that name, and each method is expected to return a Boolean.
        /// </summary>
        public Boolean MakeDBChanges(Int64 domainVersion)
        {
            TraceLogging.LogInfo("MakeDBChanges - Begin");
            Int64 iVersion = GetDBVersion();

            Boolean result = true;
            Type t = this.GetType();
            MethodInfo m = null;
            String sMethodName = null;


            // When domainVersion is not above the stored version, the loop never runs and the
            // result stays true.
            for (Int64 iv = iVersion + 1; iv <= domainVersion; iv++)
            {

                sMethodName = "UpdateToVersion" + iv.ToString();
                // GetMethod with only a name finds public methods, including those declared on the
                // runtime type of this instance.
                m = t.GetMethod(sMethodName);
                TraceLogging.LogInfo("MakeDBChanges - " + sMethodName);
                // No arguments are passed. The return value is turned into text and parsed, so
                // True continues and any text that doesn't parse as a Boolean counts as false.
                var r = m.Invoke(this, null);
                Boolean.TryParse(r.ToString(), out result);

                // Stopping here skips the VersionInfo update for this version, so earlier versions
                // stay recorded and the next run starts again at the failed one.
                if (!result)
                {
                    break;
                }
                //at this point, the db is updated
                this.ExecuteSQL("update VersionInfo set dbVersion='" + iv.ToString() + "'");
            }

            TraceLogging.LogInfo("MakeDBChanges - End");
            return result;
        }


        /// <summary>
        /// Tells whether a column exists by reading only the schema of the table: names are
        /// compared case-insensitively, so "feecode" matches FeeCode.
        /// </summary>
        public Boolean DoesFieldExist(string table, string field)
        {
            if (table != null && table.Length > 0)
            {
                // Wraps a bare name in brackets, so Fee becomes [Fee], while a name already
                // starting with '[' is left as given; a null or empty name skips this.
                if (table.Substring(0, 1) != "[")
                {
                    table = "[" + table + "]";
                }
            }
            DataTable tbl = null;
            // The cast means the context must be backed by a SQL Server connection.
            var connection = (SqlConnection)_dbContext.DataBase.Connection;
            // The WHERE 1=0 filter returns the column list with no rows, so the size of the table
            // doesn't affect the cost.
            var sqlComm = new SqlDataAdapter("select * from " + table + " where 1=0", connection);
            sqlComm.SelectCommand.CommandTimeout = 360;
            var queryDs = new DataSet();
            // The adapter opens the connection for the fill if it is closed and restores its state
            // afterwards.
            sqlComm.Fill(queryDs, "results");
            sqlComm.Dispose();
            tbl = queryDs.Tables[0];

            foreach(DataColumn c in tbl.Columns)
            {
                if(c.ColumnName.ToLower()==field.ToLower())
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Adds a nullable column only when DoesFieldExist says it is missing, so calling it again
        /// is a no-op for the column. AddIndex is still called whenever addIndex is true, including
        /// when the column was already there.
        /// </summary>
        public void AddColumn(string tableName, string columnName, string dataType,string description, Boolean addIndex=false)
        {
            if (!DoesFieldExist(tableName, columnName))
            {
                // One batch adds the column and stores the description as its MS_Description
                // extended property; the data type text is inserted as given, e.g. "varchar(MAX)".
                string sql = string.Format(@"ALTER TABLE dbo.[{0}] ADD
	            {1} {2} NULL

              EXECUTE sp_addextendedproperty N'MS_Description', N'{3}', N'SCHEMA', N'dbo', N'TABLE', N'{0}', N'COLUMN', N'{1}'"
                    , tableName, columnName, dataType, description);
                ExecuteSQL(sql);
            }
            if (addIndex)
            {
                AddIndex(tableName, columnName);
            }
        }




        #endregion


        #region Making Updates

        /// <summary>
        /// Runs the fee-related upgrade steps directly, outside MakeDBChanges, so the fee columns
        /// the import writes are created first. Their return values are ignored and VersionInfo is
        /// not changed here.
        /// </summary>
        private void AddMissingFieldsToFeeTable()
        {
            UpdateToVersion233();
            UpdateToVersion262();
            UpdateToVersion278();
            UpdateToVersion453();
            UpdateToVersion579();

        }


        #region fee xml file
        /// <summary>
        /// The file name is resolved as an embedded resource under the DBUpdates namespace, and the
        /// schema steps run before the import.
        /// </summary>
        public void ImportFeeXMLFile(string xmlFile, Boolean importGLs)
        {
            AddMissingFieldsToFeeTable();

            string xml = GetResourceTextFile(xmlFile);
            ImportFee(xml, importGLs);
        }


        /// <summary>
        /// The XML is trimmed before parsing; a null string throws here.
        /// </summary>
        public void ImportFee(string xml, Boolean importGLs)
        {
            var dto = FeeDTO.LoadXML(xml.Trim());
            ImportFee(dto, importGLs);
        }




        /// <summary>
        /// Upserts a fee with its disbursements and, if asked, their GL numbers, and commits with
        /// one final Save. A fee counts as already present when its code matches after trimming and
        /// lowercasing; null codes compare as empty strings.
        /// </summary>
        public void ImportFee(FeeDTO dto, Boolean importGLs)
        {
            var fd = FeeDTO.GetDomainEntityFromDTOWithGL(dto);

            var imported = _dbContext.Fees.Where(t => (t.Code + "").Trim().ToLower() == (dto.Code + "").Trim().ToLower()).FirstOrDefault();

            // A new fee and all of its disbursements get zero ids, so they are inserted with the
            // ids the database assigns.
            if (imported == null || imported.Id == 0)
            {
                imported = fd;
                imported.Id = 0;
                foreach (var fee in imported.FeeDisbursements)
                {
                    fee.FeeId = 0;
                    fee.Id = 0;
                }

            }
            else
            {
                // Disbursements are matched to the stored ones by VariableName, trimmed and
                // case-insensitive; a match keeps the stored id and GL number id, and anything
                // else is zeroed so it is inserted.
                foreach (var feeDisbursementToImport in fd.FeeDisbursements)
                {
                    var feeAlreadyInSystem = imported.FeeDisbursements.FirstOrDefault(t => (t.VariableName ?? "").Trim().ToLower() == (feeDisbursementToImport.VariableName ?? "").Trim().ToLower());

                    if (feeAlreadyInSystem == null || feeAlreadyInSystem.Id == 0)
                    {
                        feeDisbursementToImport.Id = 0;
                    }
                    else
                    {
                        feeDisbursementToImport.Id = feeAlreadyInSystem.Id;
                        feeDisbursementToImport.GLNumberId = feeAlreadyInSystem.GLNumberId;
                    }
                }

                // The imported graph replaces the loaded one but keeps its id. Example: stored fee
                // 12 has "Recording" as id 40, so the imported "Recording" becomes id 40 with
                // FeeId 12, and a new "Postage" gets id 0 with FeeId 12.
                var feeId = imported.Id;
                imported = fd;
                imported.Id = feeId;
                foreach (var fee in imported.FeeDisbursements)
                {
                    fee.FeeId = feeId;
                }

            }


            // With importGLs, a GL number is matched by GLNumber1 text. A missing one is inserted
            // and saved at once so its new id can be assigned, which overrides the GL number id
            // copied from the stored disbursement.
            if (importGLs)
            {
                foreach (var fd1 in imported.FeeDisbursements)
                {
                    if (fd1.GL != null)
                    {

                        var gl = _dbContext.GLNumbers.Where(t => (t.GLNumber1 + "").Trim().ToLower() == (fd1.GL.GLNumber1 + "").Trim().ToLower()).FirstOrDefault();
                        if (gl == null || gl.Id == 0)
                        {
                            gl = fd1.GL;
                            gl.Id = 0;

                            _dbContext.GLNumbers.Add(gl);
                            _dbContext.Save();

                            fd1.GLNumberId = gl.Id;
                        }
                        else
                        {
                            fd1.GLNumberId = gl.Id;
                            fd1.GL = gl;
                        }
                    }

                }

            }


            // Id 0 means no stored fee matched, so the fee is added; otherwise
            // FeeRepository.Modify applies the imported values to the stored one.
            if (imported.Id == 0)
            {
                _dbContext.Fees.Add(imported);
            }
            else
            {
                IFeeRepository repo = new FeeRepository(_dbContext);
                repo.Modify(imported);
            }

            _dbContext.Save();
        }
        #endregion

        #region report xml file
        public void ImportReportXMLFile(string xmlFile)
        {
            //for now, the 'UpdateToVersion' methods contain the fieldnames being used.
            //we still need that for creating counties dbs, so they are called at this step.
            AddMissingFieldsToReportTable();
            // The report columns must exist before the XML is read and imported.
            string xml = GetResourceTextFile(xmlFile);
            ImportReport(xml);
        }

        /// <summary>
        /// The XML is trimmed before parsing, as in ImportFee.
        /// </summary>
        public void ImportReport(string xml)
        {
            var dto = ReportDTO.LoadXML(xml.Trim());
            ImportReport(dto);
        }

        /// <summary>
        /// Runs report upgrade steps outside MakeDBChanges and adds the mail-integration and stamp
        /// flag columns. It also adds Setting.Description, the column AddSetting and
        /// UpdateSettingDescription write to.
        /// </summary>
        private void AddMissingFieldsToReportTable()
        {
            UpdateToVersion323();//323
            UpdateToVersion333();
            UpdateToVersion595();

            AddColumn("Report", "MailIntegrationOncePerAuction", "bit", "MailIntegrationOncePerAuction");
            AddColumn("Report", "MailIntegrationRegularMail", "bit", "MailIntegrationRegularMail");
            AddColumn("Report", "MailIntegrationCertifiedMail", "bit", "MailIntegrationCertifiedMail");
            AddColumn("Report", "MailIntegrationForeignMail", "bit", "MailIntegrationForeignMail");
            AddColumn("Report", "StampImage", "bit", "StampImage");
            AddColumn("Setting", "Description", "varchar(MAX)", "Description");

        }


        /// <summary>
        /// Uses the same upsert pattern as ImportFee: a report is matched by code and its
        /// parameters by Parameter name, both trimmed and case-insensitive. The file is saved only
        /// after the database Save, so if saving the file fails, the report row is already
        /// committed.
        /// </summary>
        public void ImportReport(ReportDTO dto)
        {
            var rd = ReportDTO.GetDomainEntityFromDTO(dto);
            var imported = _dbContext.Reports.Where(t => (t.Code + "").Trim().ToLower() == (dto.Code + "").Trim().ToLower()).FirstOrDefault();

            // A new report and its parameters get zero ids, so all of them are inserted.
            if (imported == null || imported.Id == 0)
            {
                imported = rd;
                imported.Id = 0;
                foreach (var fee in imported.ReportParameters)
                {
                    fee.ReportId = 0;
                    fee.Id = 0;
                }

            }
            else
            {
                // A parameter whose name matches a stored one keeps the stored id; any other gets
                // 0 and is inserted.
                foreach (var childToImport in rd.ReportParameters)
                {
                    var childAlreadyInSystem = imported.ReportParameters.FirstOrDefault(t => (t.Parameter ?? "").Trim().ToLower() == (childToImport.Parameter ?? "").Trim().ToLower());

                    if (childAlreadyInSystem == null || childAlreadyInSystem.Id == 0)
                    {
                        childToImport.Id = 0;
                    }
                    else
                    {
                        childToImport.Id = childAlreadyInSystem.Id;
                    }
                }

                // Keeps the stored report id on the imported graph and points every parameter at
                // it.
                var parentId = imported.Id;
                imported = rd;
                imported.Id = parentId;
                foreach (var parameter in imported.ReportParameters)
                {
                    parameter.ReportId = parentId;
                }

            }

            // Adds the report when nothing matched; otherwise ReportRepository.Modify applies the
            // imported values to the stored one.
            if (imported.Id == 0)
            {
                _dbContext.Reports.Add(imported);
            }
            else
            {
                IReportRepository repo = new ReportRepository(_dbContext);
                repo.Modify(imported);
            }

            _dbContext.Save();

            SaveReportFile(imported, dto.CrystalReport);
        }


        /// <summary>
        /// Hands the report bytes to ReportFileSaved subscribers, with up to four attempts. Reports
        /// with an empty code, or that IsCrystalReport says are not Crystal reports, are skipped.
        /// </summary>
        public void SaveReportFile(Report report, Byte[] ba) 
        {
            if (report.Code.IsEmpty() || !report.IsCrystalReport()) return;

            // Both the ReportsShare and ReportsPath setting rows must exist; they are joined with
            // no separator added, so any slash has to be in the stored values.
            string share = _dbContext.Settings.Where(x => x.SettingKey == "ReportsShare").FirstOrDefault().SettingValue;
            string path = _dbContext.Settings.Where(x => x.SettingKey == "ReportsPath").FirstOrDefault().SettingValue;
            string server = share + path;
            // The full file name is only used in the log message; subscribers get the folder and
            // the file name separately.
            string name = string.Format("{0}{1}.{2}", server, report.Code, report.GetReportExtension());

            // Counts failed attempts. Failures one to three loop again at once; the fourth makes
            // the count 4, which is above 3, so the exception is rethrown.
            int triesleft = 0;
            while (true)
            {
                try
                {
                    // Checking for null keeps the call from failing when nobody has subscribed.
                    if (ReportFileSaved != null)
                    {
                        ReportFileSaved(server, report.Code + "." + report.GetReportExtension(), ba);
                    }


                    TraceLogging.LogInfo("Report File Saved: " + name + " bytes=" + ba.Length);
                    break;
                }
                catch(Exception)
                {
                    triesleft = triesleft + 1;
                    if (triesleft > 3)
                    {
                        throw;
                    }
                }

            }

        }


        #endregion


        /// <summary>
        /// Reads a text resource embedded in this class's assembly; a name that matches no resource
        /// gives a null stream, and the StreamReader constructor then throws.
        /// </summary>
        public string GetResourceTextFile(string filename)
        {
            string result = string.Empty;

            using (Stream stream = this.GetType().Assembly.
                       GetManifestResourceStream("TaxDeed.Infrastructure.Repositories.DBUpdates." + filename))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    result = sr.ReadToEnd();
                }
            }

            return result;
        }


        #endregion

        #region WindowsVersion
        /// <summary>
        /// Reads WindowsVersion from the same single-row VersionInfo table as the database version.
        /// </summary>
        public String GetstringWindowsVersion()
        {
            return GetStringValue("select top 1 WindowsVersion from VersionInfo");
        }
        #endregion

        #region Setting Methods
        /// <summary>
        /// Inserts the setting only when its key is absent, so the value and description of an
        /// existing key stay as they are. Audit user ids are 0 and the dates come from the server.
        /// Value, description and category must be non-null, because Replace is called on them.
        /// </summary>
        public void AddSetting(string settingKey, string description, string category, string value)
        {
            string sql = @"IF NOT EXISTS(SELECT 1 FROM Setting WHERE SettingKey = '" + SqlEscape(settingKey) + @"')
BEGIN
INSERT INTO [Setting]
           ([SettingKey]
           ,[SettingValue]
           ,[Description]
           ,[CreateByUserId]
           ,[CreateDate]
           ,[ModifyByUserId]
           ,[ModifyDate]
           ,[Category])
     VALUES
           ('" + settingKey.Replace("'", "''") + @"'
           ,'" + value.Replace("'", "''") + @"'
           ,'" + description.Replace("'", "''") + @"'
           ,0
           ,getdate()
           ,0
           ,getdate()
           ,'" + category.Replace("'", "''") + @"')
END";
            ExecuteSQL(sql);
        }



        /// <summary>
        /// A key with no row changes nothing and raises no error.
        /// </summary>
        public void UpdateSettingDescription(string key, string description)
        {

            string sql = " update setting set description='" + description.Replace("'", "''") +
                "' where settingkey='" + SqlEscape(key) + "'";
            ExecuteSQL(sql);
        }


        /// <summary>
        /// Changes only the value; as with the description, a missing key has no effect.
        /// </summary>
        public void UpdateSettingValue(string key, string value)
        {

            string sql = " update setting set settingvalue='" + value.Replace("'", "''") +
                "' where settingkey='" + SqlEscape(key) + "'";
            ExecuteSQL(sql);
        }



        public void DeleteSetting(string key)
        {
            //not really deleting; just a message to the system.
            UpdateSettingDescription(key, "This setting is now Obsolete.");
        }

        #endregion

        #region User, Role and Right Methods

        /// <summary>
        /// Creates the user if no row has that name, with the password hash set to the literal 'z'.
        /// It then links the user to the roles named Admin, Administrator and Administrators, where
        /// they exist. A missing role or user gives NULL, and NULL&gt;0 is not true, so that insert
        /// is skipped. Unlike AddExistingUserToRole, these role-link inserts don't check for an
        /// existing link.
        /// </summary>
        public void AddUserToAdminRoles(string username, string fullname)
        {
            string sql = @"
                             IF NOT EXISTS ( SELECT *
		                                   FROM [user]
		                                   WHERE userName = '" + SqlEscape(username) + @"'
		                                 )
                            BEGIN
	                                    INSERT INTO [dbo].[user] (
		                                    [userName]
		                                    ,[fullname]
                                            ,[passwordhash]
		                                    ,[CreateByUserId]
		                                    ,[CreateDate]
		                                    ,[ModifyByUserId]
		                                    ,[ModifyDate]
		                                    )
	                                    VALUES (
		                                    '" + SqlEscape(username) + @"'
                                            ,'" + SqlEscape(fullname) + @"'
		                                    ,'z'
		                                    ,0
		                                    ,GETDATE()
		                                    ,0
		                                    ,GETDATE()
		                                    )
                            END
                              
                             declare @user int
                             declare @role int
			 			 						
                             set @user=(select id from [user] where [userName]='" + SqlEscape(username) + @"')

                             set @role=(select id from [Role] where [RoleName]='Admin')
	  
	                          if   (@role>0)
	                          begin
								if (@user>0)
								begin
							    insert into Roleuser(roleid,userId,CreateByUserId,CreateDate,ModifyByUserId,ModifyDate) values(@role,@user,0,GETDATE(),0,GETDATE())	 
								end
                              end

                              set @role=(select id from [Role] where [RoleName]='Administrator')
	  
	                          if   (@role>0)
	                          begin
								if (@user>0)
								begin
							    insert into Roleuser(roleid,userId,CreateByUserId,CreateDate,ModifyByUserId,ModifyDate) values(@role,@user,0,GETDATE(),0,GETDATE())	 
								end
                              end

                              set @role=(select id from [Role] where [RoleName]='Administrators')
	  
	                          if   (@role>0)
	                          begin
								if (@user>0)
								begin
							    insert into Roleuser(roleid,userId,CreateByUserId,CreateDate,ModifyByUserId,ModifyDate) values(@role,@user,0,GETDATE(),0,GETDATE())	 
								end
                              end

                        ";
            ExecuteSQL(sql);
        }




        /// <summary>
        /// Links a user to a role only when both exist and the link doesn't; it never creates
        /// either one, so repeated calls are no-ops.
        /// </summary>
        public void AddExistingUserToRole(string username, string role)
        {
            string sql = @"
                             
                              
                             declare @user int
                             declare @role int
			 			 						
                             set @role=(select id from [Role] where [RoleName]='" + SqlEscape(role) + @"')
	  
	                          if   (@role>0)
	                          begin
	                            
								set @user=(select id from [user] where [userName]='" + SqlEscape(username) + @"')
								if (@user>0)
								begin
                                   if not exists (select * from roleuser where roleid=@role and userid=@user)
                                   begin  
							           insert into Roleuser(roleid,userId,CreateByUserId,CreateDate,ModifyByUserId,ModifyDate) values(@role,@user,0,GETDATE(),0,GETDATE())	 
                                   end 
								end
                              end

                              

                        ";
            ExecuteSQL(sql);
        }


        /// <summary>
        /// Removes the user's role links and preferences before the user row, so no rows in those
        /// tables still refer to that id; an unknown name does nothing.
        /// </summary>
        public void DeleteUser(string username)
        {
            string sql = @"
                            
                              
                             declare @user int
                             			 						
                             set @user=(select id from [user] where [userName]='" + SqlEscape(username) + @"')
							
                             if (@user>0)
								begin
                                 delete from [roleuser] where userid=@user
                                 delete from [UserPreferences] where userid=@user
                                 delete from [user] where id=@user
                             end
                             
                        ";
            ExecuteSQL(sql);
        }


        /// <summary>
        /// Creates the right named by the enum if it is absent, with its ToString text as
        /// RightName. With addToAdmin, it also grants the right to the Admin, Administrator and
        /// Administrators roles that exist, without checking for existing grants.
        /// </summary>
        public void AddRight(RightConstants constant, string description, Boolean addToAdmin = true)
        {
            string sql = @"
                             IF NOT EXISTS ( SELECT *
		                                   FROM [Right]
		                                   WHERE RightName = '" + constant + @"'
		                                 )
                            BEGIN
	                                    INSERT INTO [dbo].[Right] (
		                                    [RightName]
		                                    ,[RightDescription]
		                                    ,[CreateByUserId]
		                                    ,[CreateDate]
		                                    ,[ModifyByUserId]
		                                    ,[ModifyDate]
		                                    )
	                                    VALUES (
		                                    '" + constant + @"'
		                                    ,'" + SqlEscape(description) + @"'
		                                    ,0
		                                    ,GETDATE()
		                                    ,0
		                                    ,GETDATE()
		                                    )
                            END ";

            // Appended to the same batch, so the grants run after the insert above and can look up
            // the new right's id.
            if (addToAdmin)
            {
                sql += Environment.NewLine + @" 
                              
                             declare @right int
                             declare @role int
			 			 						
                             set @role=(select id from [Role] where [RoleName]='Admin')
	  
	                          if   (@role>0)
	                          begin
	                            
								set @right=(select id from [Right] where [RightName]='" + constant + @"')
								if (@right>0)
								begin
							    insert into RoleRight(roleid,RightId,CreateByUserId,CreateDate,ModifyByUserId,ModifyDate) values(@role,@right,0,GETDATE(),0,GETDATE())	 
								end
                              end

                              set @role=(select id from [Role] where [RoleName]='Administrator')
	  
	                          if   (@role>0)
	                          begin
	                            
								set @right=(select id from [Right] where [RightName]='" + constant + @"')
								if (@right>0)
								begin
							    insert into RoleRight(roleid,RightId,CreateByUserId,CreateDate,ModifyByUserId,ModifyDate) values(@role,@right,0,GETDATE(),0,GETDATE())	 
								end
                              end

                              set @role=(select id from [Role] where [RoleName]='Administrators')
	  
	                          if   (@role>0)
	                          begin
	                            
								set @right=(select id from [Right] where [RightName]='" + constant + @"')
								if (@right>0)
								begin
							    insert into RoleRight(roleid,RightId,CreateByUserId,CreateDate,ModifyByUserId,ModifyDate) values(@role,@right,0,GETDATE(),0,GETDATE())	 
								end
                              end

                        ";
            }

            ExecuteSQL(sql);
        }



        /// <summary>
        /// Grants a right to a named role only when the role and the right exist and the grant
        /// doesn't already exist.
        /// </summary>
        public void AddExistingRightToRole(RightConstants constant, string role)
        {
            string sql = @"
                             
                              
                             declare @right int
                             declare @role int
			 			 						
                             set @role=(select id from [Role] where [RoleName]='" + SqlEscape(role) + @"')
	  
	                          if   (@role>0)
	                          begin
	                            
								set @right=(select id from [Right] where [RightName]='" + constant + @"')
								if (@right>0)
								begin
                                 if not exists (select * from RoleRight where roleid=@role and rightid=@right)
                                   begin
							            insert into RoleRight(roleid,RightId,CreateByUserId,CreateDate,ModifyByUserId,ModifyDate) values(@role,@right,0,GETDATE(),0,GETDATE())	 
                                   end
								end
                              end

                              

                        ";
            ExecuteSQL(sql);
        }


        /// <summary>
        /// Copies a grant: for example, every role that already has right B also gets right A,
        /// through the guarded AddExistingRightToRole.
        /// </summary>
        public void AddExistingRightToRolesWithOtherRight(RightConstants rightToAddToRoles, RightConstants rightRolesAlreadyHave)
        {
            var roles = GetExistingRolesForRight(rightRolesAlreadyHave);

            foreach (var item in roles)
            {
                AddExistingRightToRole(rightToAddToRoles, item);
            }
        }


        /// <summary>
        /// Names of the roles that hold the given right; an unknown right name makes the inner
        /// lookup NULL, which gives an empty list.
        /// </summary>
        public List<string> GetExistingRolesForRight(RightConstants constant)
        {
            string sql = @"
                            select Distinct r.RoleName

                            from [Role] r

                            where 
                                 r.Id in (Select distinct roleid from RoleRight where RightId=(select rt.id from [Right] rt where rt.RightName='" + constant.ToString() + @"'))

                        ";
            
            return _dbContext.DataBase.SqlQuery<string>(sql).ToList();

        }



        /// <summary>
        /// Removes the right's role grants before the right itself; an unknown name does nothing.
        /// </summary>
        public void DeleteRight(string right)
        {
            string sql = @"
                            
                              
                             declare @right int
                             			 						
                             set @right=(select id from [Right] where [RightName]='" + SqlEscape(right) + @"')
							
                             if (@right>0)
								begin
                                 delete from [roleright] where rightid=@right
                                 delete from [right] where id=@right
                             end
                             
                        ";
            ExecuteSQL(sql);
        }

        /// <summary>
        /// Clears the role's right grants and user links before deleting the role row; an unknown
        /// name does nothing.
        /// </summary>
        public void DeleteRole(string role)
        {
            string sql = @"
 
                             declare @role int
			 						
                             set @role=(select id from [Role] where [RoleName]='" + SqlEscape(role) + @"')
							
                             if (@role>0)
								begin
                                 delete from [roleright] where roleid=@role
                                 delete from [roleuser] where roleid=@role
                                 delete from [role] where id=@role
                             end
                             
                        ";
            ExecuteSQL(sql);
        }


        #endregion

        /// <summary>
        /// Loads every setting row once, on first read, and serves later reads from _retriever.
        /// </summary>
        public Setting.Retriever Settings
        {
            get
            {
                if (_retriever == null)
                {
                    _retriever = new Setting.Retriever(_dbContext.DataBase.SqlQuery<Setting>("select * from setting").ToList());
                }
                return _retriever;
            }
        }


        /// <summary>
        /// Shortcut for indexing a single column through the list-based AddIndex overload.
        /// </summary>
        public void AddIndex(string tableName, string column)
        {

            AddIndex(tableName, new List<string> { column }, null, "");
        }

    }
}
