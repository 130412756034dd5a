/*
 * Upgrade steps for database versions 31 through 70, one public method per version on the partial
 * DBChangesRepository, each returning true once its work has run. A step does one of three things:
 * it sends raw T-SQL through ExecuteSQL; it loads definitions from a named XML file through
 * ImportFeeXMLFile or ImportReportXMLFile; or, for version 31, it builds a fee from embedded XML
 * and saves it through _dbContext. Some steps check first, by a code lookup or DoesFieldExist, and
 * can be run again, while steps 37, 38, 67 and 68 do no check. Later steps build on earlier ones:
 * 68 references the ActionHeader table created by 67, and 69 adds a column to it, so these must
 * run in that order.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using TaxDeed.Domain.DTOs;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.DBContext;

namespace TaxDeed.Infrastructure.Repositories
{
   public partial class DBChangesRepository : IDBChangesRepository
    {

       /// <summary>
       /// Adds the AuctionRegistryFee fee and its disbursement lines once; if a fee with that code
       /// already exists the method does nothing and still reports success.
       /// </summary>
       public bool UpdateToVersion31(){
           //Add Fee Auction Registry
           var feeList = _dbContext.Fees.ToList();

           // True means the fee still has to be added; the loop below can only turn it false,
           // never back to true.
           var FeeAuctionRegistryFee = true;
           // Every fee row is read into memory and scanned here instead of being filtered in the
           // database, so this scan grows with the size of the Fee table.
           foreach (var f in feeList)
           {
               // Both sides are lowercased before comparing, so a stored code such as
               // "auctionregistryfee" or "AUCTIONREGISTRYFEE" counts as the same fee and blocks a
               // second insert.
               if (f.Code.NullSafeTrim().ToLower() == "AuctionRegistryFee".ToLower())
               {
                   // One match is enough to skip the insert, so the break stops the scan at the
                   // first matching fee.
                   FeeAuctionRegistryFee = false;
                   break;
               }
           }

           if (FeeAuctionRegistryFee)
           {
               // The disbursement lines chain by name: First500 = Min(DepositAmount,500),
               // SubTotal500 = First500 * 0.03, Above500 = Max(DepositAmount-500,0),
               // SubTotalAbove500 = Truncate(Above500/100)*100*0.015. For a deposit of 1,250:
               // First500 = 500 and SubTotal500 = 15; Above500 = 750, truncated to 700, so
               // SubTotalAbove500 = 10.50; only the two SubTotal lines add to the total, giving
               // 25.50.
               string feeString = @"
                    
<?xml version=""1.0""?>
<FeeDTO xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <Selected>false</Selected>
  <Id>114</Id>
  <Code>AuctionRegistryFee</Code>
  <Description>AuctionRegistryFee</Description>
  <FeeBasedOn />
  <RoundToNearest>0</RoundToNearest>
  <CreateByUserId>2</CreateByUserId>
  <CreateDate>2013-07-10T10:58:24.69</CreateDate>
  <ModifyByUserId>2</ModifyByUserId>
  <ModifyDate>2013-07-10T10:58:50.563</ModifyDate>
  <CalcLog />
  <TotalAmount>0.0000</TotalAmount>
  <DisburseAmount>0.0000</DisburseAmount>
  <ReceiptAmount>0.0000</ReceiptAmount>
  <ProgramControl>auctionregistryfee</ProgramControl>
  <Sequence xsi:nil=""true"" />
  <AddWithNewCase>false</AddWithNewCase>
  <Active>true</Active>
  <FeeDisbursements>
    <FeeDisbursementDTO>
      <Id>219</Id>
      <FeeId>114</FeeId>
      <GLNumberId xsi:nil=""true"" />
      <StartDate>2000-01-01T00:00:00</StartDate>
      <EndDate>2100-01-01T00:00:00</EndDate>
      <CreateByUserId>2</CreateByUserId>
      <CreateDate>2013-07-10T11:03:11.147</CreateDate>
      <ModifyByUserId>2</ModifyByUserId>
      <ModifyDate>2013-07-10T11:03:32.197</ModifyDate>
      <VariableName>DepositAmount</VariableName>
      <BaseValue>0.0000</BaseValue>
      <DateVariable>2000-01-01T00:00:00</DateVariable>
      <FormulaFunction />
      <CalcBasedOn />
      <VariableType>0</VariableType>
      <CalculatedAmount>0.0000</CalculatedAmount>
      <OverridenAmount>0.0000</OverridenAmount>
      <Overriden>false</Overriden>
      <MinAmount>0.0000</MinAmount>
      <MaxAmount>0.0000</MaxAmount>
      <AddToTotal>false</AddToTotal>
      <Disburse>false</Disburse>
      <ShowToUser>false</ShowToUser>
      <DisplayOrder>0</DisplayOrder>
      <CalculationDetail />
    </FeeDisbursementDTO>
    <FeeDisbursementDTO>
      <Id>221</Id>
      <FeeId>114</FeeId>
      <GLNumberId xsi:nil=""true"" />
      <StartDate>2000-01-01T00:00:00</StartDate>
      <EndDate>2100-01-01T00:00:00</EndDate>
      <CreateByUserId>2</CreateByUserId>
      <CreateDate>2013-07-10T11:04:22.447</CreateDate>
      <ModifyByUserId>2</ModifyByUserId>
      <ModifyDate>2013-07-10T11:05:32.27</ModifyDate>
      <VariableName>First500</VariableName>
      <BaseValue>0.0000</BaseValue>
      <DateVariable>2000-01-01T00:00:00</DateVariable>
      <FormulaFunction>Min({DepositAmount},500)</FormulaFunction>
      <CalcBasedOn />
      <VariableType>0</VariableType>
      <CalculatedAmount>0.0000</CalculatedAmount>
      <OverridenAmount>0.0000</OverridenAmount>
      <Overriden>false</Overriden>
      <MinAmount>0.0000</MinAmount>
      <MaxAmount>0.0000</MaxAmount>
      <AddToTotal>false</AddToTotal>
      <Disburse>false</Disburse>
      <ShowToUser>false</ShowToUser>
      <DisplayOrder>0</DisplayOrder>
      <CalculationDetail />
    </FeeDisbursementDTO>
    <FeeDisbursementDTO>
      <Id>222</Id>
      <FeeId>114</FeeId>
      <GLNumberId>101</GLNumberId>
      <StartDate>2000-01-01T00:00:00</StartDate>
      <EndDate>2100-01-01T00:00:00</EndDate>
      <CreateByUserId>2</CreateByUserId>
      <CreateDate>2013-07-10T11:05:32.27</CreateDate>
      <ModifyByUserId>2</ModifyByUserId>
      <ModifyDate>2013-07-10T11:07:38.62</ModifyDate>
      <VariableName>SubTotal500</VariableName>
      <BaseValue>0.0000</BaseValue>
      <DateVariable>2000-01-01T00:00:00</DateVariable>
      <FormulaFunction>{First500} * (0.03)</FormulaFunction>
      <CalcBasedOn />
      <VariableType>0</VariableType>
      <CalculatedAmount>0.0000</CalculatedAmount>
      <OverridenAmount>0.0000</OverridenAmount>
      <Overriden>false</Overriden>
      <MinAmount>0.0000</MinAmount>
      <MaxAmount>0.0000</MaxAmount>
      <AddToTotal>true</AddToTotal>
      <Disburse>true</Disburse>
      <ShowToUser>true</ShowToUser>
      <DisplayOrder>0</DisplayOrder>
      <CalculationDetail />
    </FeeDisbursementDTO>
    <FeeDisbursementDTO>
      <Id>223</Id>
      <FeeId>114</FeeId>
      <GLNumberId xsi:nil=""true"" />
      <StartDate>2000-01-01T00:00:00</StartDate>
      <EndDate>2100-01-01T00:00:00</EndDate>
      <CreateByUserId>2</CreateByUserId>
      <CreateDate>2013-07-10T11:08:16.8</CreateDate>
      <ModifyByUserId>2</ModifyByUserId>
      <ModifyDate>2013-07-10T11:09:19.557</ModifyDate>
      <VariableName>Above500</VariableName>
      <BaseValue>0.0000</BaseValue>
      <DateVariable>2000-01-01T00:00:00</DateVariable>
      <FormulaFunction>Max({DepositAmount}-500,0)</FormulaFunction>
      <CalcBasedOn />
      <VariableType>0</VariableType>
      <CalculatedAmount>0.0000</CalculatedAmount>
      <OverridenAmount>0.0000</OverridenAmount>
      <Overriden>false</Overriden>
      <MinAmount>0.0000</MinAmount>
      <MaxAmount>0.0000</MaxAmount>
      <AddToTotal>false</AddToTotal>
      <Disburse>false</Disburse>
      <ShowToUser>false</ShowToUser>
      <DisplayOrder>0</DisplayOrder>
      <CalculationDetail />
    </FeeDisbursementDTO>
    <FeeDisbursementDTO>
      <Id>224</Id>
      <FeeId>114</FeeId>
      <GLNumberId>67</GLNumberId>
      <StartDate>2000-01-01T00:00:00</StartDate>
      <EndDate>2100-01-01T00:00:00</EndDate>
      <CreateByUserId>2</CreateByUserId>
      <CreateDate>2013-07-10T11:09:19.557</CreateDate>
      <ModifyByUserId>2</ModifyByUserId>
      <ModifyDate>2013-07-10T11:23:53.137</ModifyDate>
      <VariableName>SubTotalAbove500</VariableName>
      <BaseValue>0.0000</BaseValue>
      <DateVariable>2000-01-01T00:00:00</DateVariable>
      <FormulaFunction>Math.Truncate({Above500}/100)* 100 * (0.015)</FormulaFunction>
      <CalcBasedOn />
      <VariableType>0</VariableType>
      <CalculatedAmount>0.0000</CalculatedAmount>
      <OverridenAmount>0.0000</OverridenAmount>
      <Overriden>false</Overriden>
      <MinAmount>0.0000</MinAmount>
      <MaxAmount>0.0000</MaxAmount>
      <AddToTotal>true</AddToTotal>
      <Disburse>true</Disburse>
      <ShowToUser>true</ShowToUser>
      <DisplayOrder>0</DisplayOrder>
      <CalculationDetail />
    </FeeDisbursementDTO>
  </FeeDisbursements>
</FeeDTO>

                             ";

               // The literal starts with blank lines before the XML declaration; the trim is
               // needed because a declaration that is not at the very start of the text makes the
               // XML unparseable.
               FeeDTO feeDTO = FeeDTO.LoadXML(feeString.Trim());


               // The conversion keeps the GL objects on each disbursement so they can be matched
               // against the target database below.
               Fee feeItem = FeeDTO.GetDomainEntityFromDTOWithGL(feeDTO);
               // Ids in the XML come from the database it was exported from; zeroing them lets the
               // target database assign its own identity values instead of colliding with existing
               // rows.
               feeItem.Id = 0;
               // The XML above defines five disbursement lines (DepositAmount, First500,
               // SubTotal500, Above500 and SubTotalAbove500), and each one that the conversion
               // produced is reset by this loop.
               foreach (var fd in feeItem.FeeDisbursements)
               {
                   // FeeId is cleared as well so the link to the parent is set when the fee and
                   // its lines are saved together, rather than pointing at the exported fee's id.
                   fd.FeeId = 0;
                   // The ids are all cleared before any GL lookup runs, so nothing below still
                   // carries an id from the exported database except the GL objects, which are
                   // handled separately.
                   fd.Id = 0;
               }
               // GL numbers are matched by value, not id, because the exported GLNumberId values
               // have no meaning in another database.
               foreach (var fd in feeItem.FeeDisbursements)
               {
                   // Only lines that carry a GL object are resolved; in the XML above only
                   // SubTotal500 and SubTotalAbove500 have a GLNumberId, and the other three are
                   // nil.
                   if (fd.GL != null)
                   {
                       // SingleOrDefault throws if two GL rows compare equal, so this step
                       // requires GL numbers to be unique under CompareValue.
                       var gl = _dbContext.GLNumbers.SingleOrDefault(t => t.GLNumber1.CompareValue() == fd.GL.GLNumber1.CompareValue());
                       // Each line is decided on its own: SubTotal500's GL number may be missing
                       // and get created while SubTotalAbove500's matches a stored row and is
                       // reused.
                       if (gl == null)
                       {
                           // The GL carried in the XML is inserted and saved first so that its new
                           // identity value exists before the disbursement points at it.
                           gl = fd.GL;
                           // The id from the exported database is dropped so the insert gets a
                           // fresh identity instead of reusing the exported value.
                           gl.Id = 0;
                           _dbContext.GLNumbers.Add(gl);
                           // Because this save runs inside the loop, a new GL row is committed
                           // before the fee is. If the later fee save fails, these GL rows stay
                           // behind, and a rerun then finds them by value instead of adding them
                           // again.
                           _dbContext.Save();
                           fd.GLNumberId = gl.Id;

                       }
                       else
                       {
                           // Both the navigation and the id now point at the stored row, replacing
                           // the GL object that came from the XML, so the two stay consistent on
                           // this line.
                           fd.GL = gl;
                           fd.GLNumberId = gl.Id;
                       }
                   }
               }
               // The fee and its disbursements are inserted in one save after every GL id has been
               // resolved.
               _dbContext.Fees.Add(feeItem);
               // This save also stores the code AuctionRegistryFee that the lookup loop above
               // searches for, which keeps a later call from inserting the fee a second time.
               _dbContext.Save();

           }

           // True is returned on both paths, so the caller cannot tell from the result whether the
           // fee was added now or already existed.
           return true;
       }

       public bool UpdateToVersion32()
       {
           // Rewrites report queries so that @caseid can hold a list of case ids. Both spellings,
           // with and without a space after the equals sign, are replaced, since REPLACE matches
           // text exactly; other spacings are left unchanged.
           string vsql = @"
 
                        Update Report set ReportText = replace(ReportText,'=@caseid',' In (@caseid) ')
                        Update Report set ReportText = replace(ReportText,'= @caseid',' In (@caseid) ')
 
                        ";
           // Both UPDATE statements run in one batch over every Report row, and rows without
           // either pattern are left as they are. For example, "where c.Id=@caseid" becomes "where
           // c.Id In (@caseid) ". A rerun changes nothing, because the rewritten text no longer
           // contains "=@caseid".
           ExecuteSQL(vsql);


           return true;
       }

       public bool UpdateToVersion33()
       {
           // Unlike the fee steps, this one imports report definitions, and it passes only the
           // file name with no second argument.
           ImportReportXMLFile("Update33.xml");

           return true;
       }

       public bool UpdateToVersion34()
       {
           // The column check makes this step safe to run again: the column, its description,
           // default and backfill are only added when FeeDate is missing.
           if (!DoesFieldExist(@"[CaseFee]", "FeeDate"))
            {
                string vsql = @"
                              
                                ALTER TABLE dbo.CaseFee ADD
	                                FeeDate datetime NULL
                                                              
                                EXECUTE sp_addextendedproperty N'MS_Description', N'Date Fee was Assessed', N'SCHEMA', N'dbo', N'TABLE', N'CaseFee', N'COLUMN', N'FeeDate'
                                
                                ALTER TABLE dbo.CaseFee ADD CONSTRAINT
	                                DF_CaseFee_FeeDate DEFAULT getdate() FOR FeeDate
                                
                              
                              ";

                // The schema batch has to run before the backfill because the UPDATE refers to
                // FeeDate, which does not exist until this batch has added it.
                ExecuteSQL(vsql);
                // Existing rows get their creation date as the fee date; the default only covers
                // rows inserted from now on.
                ExecuteSQL("Update CaseFee set FeeDate=CreateDate");
            }
           // True is returned whether FeeDate was added on this call or was already present, so a
           // rerun looks the same as a first run.
           return true;
       }

       public bool UpdateToVersion35()
       {
           // The second argument is passed the same way to every fee import from here on.
           ImportFeeXMLFile("Update35.xml",true);

           return true;
       }

       public bool UpdateToVersion36()
       {
           // If steps run in version order, steps 35 and 36 write fees before steps 37 and 38
           // change Sequence on Fee and CaseFee to money, and steps 39 to 66 write fees after that
           // change. Moving a fee import across that boundary changes which column type its
           // Sequence values land in.
           ImportFeeXMLFile("Update36.xml", true);

           

           return true;
       }

       public bool UpdateToVersion37()
       {
            // The default constraint is dropped first because SQL Server will not alter a column
            // that a default depends on; it is then recreated with the same name on the money
            // column. This step has no existence check and fails if DF_Fee_Sequence is absent.
            string vsql = @"
 
                        ALTER TABLE Fee
	                        DROP CONSTRAINT DF_Fee_Sequence

                        alter table Fee
                        alter column sequence money null
 
                        ALTER TABLE Fee ADD CONSTRAINT        
	                         DF_Fee_Sequence DEFAULT (0) FOR sequence

                        ";
            // All three statements go in one ExecuteSQL batch. Once the batch has succeeded,
            // running it again also succeeds, because the constraint it drops has been recreated
            // under the same name. Money keeps four decimal places, so a Sequence of 1.5 is stored
            // as 1.5000.
            ExecuteSQL(vsql);
            

           return true;
       }

       public bool UpdateToVersion38()
       {
            // Same pattern as the Fee table: drop the default, change the column to money, then
            // restore the default under the same name; it fails if DF_CaseFee_Sequence is absent.
            string vsql = @"
 
                        ALTER TABLE CaseFee
	                        DROP CONSTRAINT DF_CaseFee_Sequence

                        alter table CaseFee
                        alter column sequence money null
 
                        ALTER TABLE CaseFee ADD CONSTRAINT        
	                         DF_CaseFee_Sequence DEFAULT (0) FOR sequence

                        ";
            // Like step 37, this leaves the column nullable with a default of 0. An insert that
            // omits Sequence gets 0, while an explicit NULL is still accepted.
            ExecuteSQL(vsql);
            

           return true;
       }

       public bool UpdateToVersion39()
       {
           // From here through step 66, every step is the same single import call, and the steps
           // differ only in the UpdateNN.xml file name, which matches the step's version number.
           ImportFeeXMLFile("Update39.xml", true);

         

           return true;
       }

       public bool UpdateToVersion40()
       {
           ImportFeeXMLFile("Update40.xml", true);

          

           // Nothing from the import call is checked here, so the step reports success as soon as
           // the call returns.
           return true;
       }

       public bool UpdateToVersion41()
       {
           ImportFeeXMLFile("Update41.xml", true);

           

           return true;
       }

       public bool UpdateToVersion42()
       {
           ImportFeeXMLFile("Update42.xml", true);

           

           return true;
       }

       public bool UpdateToVersion43()
       {
           ImportFeeXMLFile("Update43.xml", true);

          

           return true;
       }

       public bool UpdateToVersion44()
       {
           ImportFeeXMLFile("Update44.xml", true);

          

           return true;
       }

       public bool UpdateToVersion45()
       {
           ImportFeeXMLFile("Update45.xml", true);

          

           return true;
       }

       public bool UpdateToVersion46()
       {
           ImportFeeXMLFile("Update46.xml", true);

         

           return true;
       }

       public bool UpdateToVersion47()
       {
           ImportFeeXMLFile("Update47.xml", true);

        

           return true;
       }

       public bool UpdateToVersion48()
       {
           ImportFeeXMLFile("Update48.xml", true);

       

           return true;
       }

       public bool UpdateToVersion49()
       {
           ImportFeeXMLFile("Update49.xml", true);

        

           return true;
       }

       public bool UpdateToVersion50()
       {
           ImportFeeXMLFile("Update50.xml", true);

          

           return true;
       }

       public bool UpdateToVersion51()
       {
           ImportFeeXMLFile("Update51.xml", true);

          

           return true;
       }

       public bool UpdateToVersion52()
       {
           ImportFeeXMLFile("Update52.xml", true);

        

           return true;
       }

       public bool UpdateToVersion53()
       {
           ImportFeeXMLFile("Update53.xml", true);

         

           return true;
       }

       public bool UpdateToVersion54()
       {
           ImportFeeXMLFile("Update54.xml", true);

           

           return true;
       }

       public bool UpdateToVersion55()
       {
           ImportFeeXMLFile("Update55.xml", true);

      

           return true;
       }

       public bool UpdateToVersion56()
       {
           ImportFeeXMLFile("Update56.xml", true);


           return true;
       }

       public bool UpdateToVersion57()
       {
           ImportFeeXMLFile("Update57.xml", true);


           return true;
       }

       public bool UpdateToVersion58()
       {
           ImportFeeXMLFile("Update58.xml", true);


           return true;
       }

       public bool UpdateToVersion59()
       {
           ImportFeeXMLFile("Update59.xml", true);


           return true;
       }

       public bool UpdateToVersion60()
       {
           ImportFeeXMLFile("Update60.xml", true);

        

           return true;
       }

       public bool UpdateToVersion61()
       {
           ImportFeeXMLFile("Update61.xml", true);

        

           return true;
       }

       public bool UpdateToVersion62()
       {
           ImportFeeXMLFile("Update62.xml", true);

        

           return true;
       }

       public bool UpdateToVersion63()
       {
           ImportFeeXMLFile("Update63.xml", true);

          

           return true;
       }

       public bool UpdateToVersion64()
       {
           ImportFeeXMLFile("Update64.xml", true);

         

           return true;
       }

       public bool UpdateToVersion65()
       {
           ImportFeeXMLFile("Update65.xml", true);

         

           return true;
       }

       public bool UpdateToVersion66()
       {
           // This is the last fee import in this range. Step 67, which follows, creates
           // ActionHeader, and step 68 adds ActionDetail with a FeeId column that its description
           // names as referring to the Fee table.
           ImportFeeXMLFile("Update66.xml", true);

        

           return true;
       }

       public bool UpdateToVersion67()
       {
            // Creates ActionHeader without checking whether it exists, so running this step a
            // second time fails at CREATE TABLE.
            string vsql = @"
 
                        
                           
                 
                    CREATE TABLE [dbo].[ActionHeader](
	                    [Id] [bigint] IDENTITY(1,1) NOT NULL,
	                    [ActionName] [varchar](255) NULL,
	                    [CreateByUserId] [bigint] NOT NULL,
	                    [CreateDate] [datetime] NOT NULL,
	                    [ModifyByUserId] [bigint] NULL,
	                    [ModifyDate] [datetime] NULL,
                     CONSTRAINT [PK_Action] PRIMARY KEY CLUSTERED 
                    (
	                    [Id] ASC
                    )WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]
                    ) ON [PRIMARY]

 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionHeader', @level2type=N'COLUMN',@level2name=N'Id'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Action Name' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionHeader', @level2type=N'COLUMN',@level2name=N'ActionName'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionHeader', @level2type=N'COLUMN',@level2name=N'CreateByUserId'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionHeader', @level2type=N'COLUMN',@level2name=N'CreateDate'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionHeader', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionHeader', @level2type=N'COLUMN',@level2name=N'ModifyDate'
 

                    ALTER TABLE [dbo].[ActionHeader] ADD  CONSTRAINT [DF_Action_ActionName]  DEFAULT ('') FOR [ActionName]
 

                    ALTER TABLE [dbo].[ActionHeader] ADD  CONSTRAINT [DF_Action_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]
 

                    ALTER TABLE [dbo].[ActionHeader] ADD  CONSTRAINT [DF_Action_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]
 

                    ALTER TABLE [dbo].[ActionHeader] ADD  CONSTRAINT [DF_Action_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]
 

                    ALTER TABLE [dbo].[ActionHeader] ADD  CONSTRAINT [DF_Action_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]
 



  
 
                        ";
            // The primary key of ActionHeader is named PK_Action and its defaults DF_Action_*, not
            // after the table name. Any later SQL that drops or alters these constraints must use
            // exactly these names.
            ExecuteSQL(vsql);
            

           return true;
       }

       /// <summary>
       /// ActionDetail has no existence check either, so like step 67 this step can only run once
       /// against a given database.
       /// </summary>
       public bool UpdateToVersion68()
       {
            // ActionDetail depends on ActionHeader from the previous step, so the order of the two
            // steps is required.
            string vsql = @"
 
                        
                     
                    CREATE TABLE [dbo].[ActionDetail](
	                    [Id] [bigint] IDENTITY(1,1) NOT NULL,
	                    [ActionId] [bigint] NULL,
	                    [FeeId] [bigint] NULL,
	                    [Sequence] [money] NULL,
	                    [CreateByUserId] [bigint] NOT NULL,
	                    [CreateDate] [datetime] NOT NULL,
	                    [ModifyByUserId] [bigint] NULL,
	                    [ModifyDate] [datetime] NULL,
                     CONSTRAINT [PK_ActionDetail] PRIMARY KEY CLUSTERED 
                    (
	                    [Id] ASC
                    )WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]
                    ) ON [PRIMARY]

 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Primary Key' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionDetail', @level2type=N'COLUMN',@level2name=N'Id'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Action Name' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionDetail', @level2type=N'COLUMN',@level2name=N'ActionId'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to Fee Table' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionDetail', @level2type=N'COLUMN',@level2name=N'FeeId'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'sequence' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionDetail', @level2type=N'COLUMN',@level2name=N'Sequence'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that created the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionDetail', @level2type=N'COLUMN',@level2name=N'CreateByUserId'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was inserted into table.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionDetail', @level2type=N'COLUMN',@level2name=N'CreateDate'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'FK to User, indicates user that modified the record.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionDetail', @level2type=N'COLUMN',@level2name=N'ModifyByUserId'
 

                    EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'Date/Time stamp record was modified.' , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=N'ActionDetail', @level2type=N'COLUMN',@level2name=N'ModifyDate'
 

                    ALTER TABLE [dbo].[ActionDetail]  WITH NOCHECK ADD  CONSTRAINT [FK_ActionDetail_Action] FOREIGN KEY([ActionId])
                    REFERENCES [dbo].[ActionHeader] ([Id])
                    NOT FOR REPLICATION 
 

                    ALTER TABLE [dbo].[ActionDetail] NOCHECK CONSTRAINT [FK_ActionDetail_Action]
 

                    ALTER TABLE [dbo].[ActionDetail] ADD  CONSTRAINT [DF_ActionDetail_FeeId]  DEFAULT ((0)) FOR [FeeId]
 

                    ALTER TABLE [dbo].[ActionDetail] ADD  CONSTRAINT [DF_ActionDetail_Sequence]  DEFAULT ((0)) FOR [Sequence]
 

                    ALTER TABLE [dbo].[ActionDetail] ADD  CONSTRAINT [DF_ActionDetail_CreateByUserId]  DEFAULT ((0)) FOR [CreateByUserId]
 

                    ALTER TABLE [dbo].[ActionDetail] ADD  CONSTRAINT [DF_ActionDetail_CreateDate]  DEFAULT (getdate()) FOR [CreateDate]
 

                    ALTER TABLE [dbo].[ActionDetail] ADD  CONSTRAINT [DF_ActionDetail_ModifyByUserId]  DEFAULT ((0)) FOR [ModifyByUserId]
 

                    ALTER TABLE [dbo].[ActionDetail] ADD  CONSTRAINT [DF_ActionDetail_ModifyDate]  DEFAULT (getdate()) FOR [ModifyDate]
 




 
                        ";
            // The foreign key from ActionId to ActionHeader is created WITH NOCHECK and then
            // disabled by NOCHECK CONSTRAINT. Existing and new ActionId values are therefore not
            // checked against ActionHeader, and ActionId may be NULL. FeeId defaults to 0, and no
            // foreign key to Fee is created here.
            ExecuteSQL(vsql);
            

           return true;
       }

       public bool UpdateToVersion69()
       {
           // The Active column only exists from this step on; new headers default to 0, so they
           // are inactive unless set.
           if (!DoesFieldExist(@"[ActionHeader]", "Active"))
            {
                string vsql = @"
 
                        ALTER TABLE dbo.ActionHeader ADD
	                        Active bit NULL
                      
                      
                        EXECUTE sp_addextendedproperty N'MS_Description', N'active', N'SCHEMA', N'dbo', N'TABLE', N'ActionHeader', N'COLUMN', N'Active'
                       
                        ALTER TABLE dbo.ActionHeader ADD CONSTRAINT
	                        DF_ActionHeader_Active DEFAULT ((0)) FOR Active
 
                        ";
                // Headers that existed before this step keep NULL in Active, because the default
                // only fills later inserts. Code that reads Active has to handle NULL as well as 0
                // and 1.
                ExecuteSQL(vsql);
            }
            


           // True is returned whether Active was added now or already existed.
           return true;
       }

       public bool UpdateToVersion70()
        {
            // Only Phone is checked, so all five Party columns are assumed to be added together or
            // not at all; a table that has Phone but lacks another of them would be skipped.
            if (!DoesFieldExist(@"[Party]", "Phone"))
            {
                // Business defaults to 0, so new parties count as individuals unless flagged; rows
                // already present keep NULL in every new column.
                string vsql = @"
 
                            ALTER TABLE dbo.Party ADD
	                            Phone varchar(255) NULL,
	                            Fax varchar(255) NULL,
	                            Email varchar(255) NULL,
	                            TaxNumber varchar(255) NULL,
	                            Business bit NULL
                                                        
                            EXECUTE sp_addextendedproperty N'MS_Description', N'Phone', N'SCHEMA', N'dbo', N'TABLE', N'Party', N'COLUMN', N'Phone'
                                                        
                            EXECUTE sp_addextendedproperty N'MS_Description', N'Fax', N'SCHEMA', N'dbo', N'TABLE', N'Party', N'COLUMN', N'Fax'
                                                        
                            EXECUTE sp_addextendedproperty N'MS_Description',  N'EMail', N'SCHEMA', N'dbo', N'TABLE', N'Party', N'COLUMN', N'Email'
                                                        
                            EXECUTE sp_addextendedproperty N'MS_Description', N'SSN or Tax Number for Business', N'SCHEMA', N'dbo', N'TABLE', N'Party', N'COLUMN', N'TaxNumber'
                                                      
                            EXECUTE sp_addextendedproperty N'MS_Description', N'Flag to indicate this is a business', N'SCHEMA', N'dbo', N'TABLE', N'Party', N'COLUMN', N'Business'
                            
                            ALTER TABLE dbo.Party ADD CONSTRAINT
	                            DF_Party_Business DEFAULT 0 FOR Business
 
                        ";
                // Phone, Fax, Email and TaxNumber are added without defaults, so they stay NULL on
                // both old and newly inserted rows until a value is written. Business is the only
                // one of the five columns that gets a default.
                ExecuteSQL(vsql);
            }



            // The result is true whether the Party columns were added on this call or Phone was
            // already present and the batch was skipped.
            return true;
        }
    }
}
