/*
 * Creates six ReceiptType rows with one T-SQL script, and links five of them to ordered lists of
 * Fee rows through ReceiptTypeFee. UpdateToVersion144 builds the script as one string, passes it
 * to ExecuteSQL and returns true. Inside the script, @pt holds the PartyType id for the receipt
 * types that follow it, @parent holds the id of the ReceiptType just ensured, and @fee holds each
 * Fee id in turn. Statement order therefore decides which party and parent each row gets. Every
 * insert sits behind an existence check, so a rerun writes only rows that are absent.
 */
using System.Linq;
using TaxDeed.Domain.Repositories;
using System.Data.SqlClient;
namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository:TaxDeed.Domain.Repositories.IDBChangesRepository
    {
       
        
        /// <summary>
        /// Takes no input, and every value it writes is fixed in the script: CreateByUserId and
        /// ModifyByUserId are 1, and both dates come from the database server's GETDATE(). An
        /// existing ReceiptType is matched by Description alone. If one is already present, it
        /// keeps its own Sequence, ProgramControl, Active and PartyTypeId, and the fee links are
        /// attached to that row. ReceiptTypeFee rows are skipped only when the exact ReceiptTypeId
        /// and FeeId pair already exists.
        /// </summary>
        public bool UpdateToVersion144()
        {

            // @pt is set before each group: applicant for Applicant Bill and Re-Advertising Bill,
            // bidder for Auction Deposit and Auction Payment, owner for Redeemed, and the literal
            // 0 for Miscellaneous, which gets no fee links. ReceiptType.Sequence runs 1 to 6
            // across the six types, while ReceiptTypeFee.Sequence restarts at 1 for each type;
            // Auction Payment, for example, links auctionpayment as 1 up to misc as 9. Redeemed
            // links both dr513.19.2 and dr513.19 at Sequence 1, and dr513.19.2 is the only link
            // with StopWhenFound 1. Each SET from a subquery raises an error if more than one row
            // matches; only the docstampsdeed lookup is narrowed by active=1.
            var str = $@"
 
                 declare @pt int
                declare @parent int
                declare @fee int

                set @pt=(select id from PartyType where ProgramControl='applicant')

                IF NOT EXISTS (SELECT 1 FROM  [ReceiptType] WHERE [Description] = 'Applicant Bill')
                    BEGIN
                            INSERT INTO [ReceiptType]
                                        ([Description]
                                        ,[Sequence]
						                ,[ProgramControl]
						                ,[Active]
						                ,[PartyTypeId]
                                        ,[CreateByUserId]
                                        ,[CreateDate]
                                        ,[ModifyByUserId]
                                        ,[ModifyDate])
                                VALUES
                                        ('Applicant Bill'
                                        ,1
						                ,'ApplicantBill'
						                ,1
						                ,@pt
                                        ,1
                                        ,getdate()
                                        ,1
                                        ,getdate())
                    END

                set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Applicant Bill')

                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.8')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,1
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.9')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,2
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

	                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.10')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,3
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.11')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,4
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,5
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

	
		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.1')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,6
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

			                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.12.2')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,7
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end






	                IF NOT EXISTS (SELECT 1 FROM  [ReceiptType] WHERE [Description] = 'Re-Advertising Bill')
                    BEGIN
                            INSERT INTO [ReceiptType]
                                        ([Description]
                                        ,[Sequence]
						                ,[ProgramControl]
						                ,[Active]
						                ,[PartyTypeId]
                                        ,[CreateByUserId]
                                        ,[CreateDate]
                                        ,[ModifyByUserId]
                                        ,[ModifyDate])
                                VALUES
                                        ('Re-Advertising Bill'
                                        ,2
						                ,'ApplicantReAdvertisingBill'
						                ,1
						                ,@pt
                                        ,1
                                        ,getdate()
                                        ,1
                                        ,getdate())
                    END


	                set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Re-Advertising Bill')

                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.8.1')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,1
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.10.1')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,2
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end


	                set @pt=(select id from PartyType where ProgramControl='bidder')
	                IF NOT EXISTS (SELECT 1 FROM  [ReceiptType] WHERE [Description] = 'Auction Deposit')
                    BEGIN
                            INSERT INTO [ReceiptType]
                                        ([Description]
                                        ,[Sequence]
						                ,[ProgramControl]
						                ,[Active]
						                ,[PartyTypeId]
                                        ,[CreateByUserId]
                                        ,[CreateDate]
                                        ,[ModifyByUserId]
                                        ,[ModifyDate])
                                VALUES
                                        ('Auction Deposit'
                                        ,3
						                ,'BuyerAuctionDeposit'
						                ,1
						                ,@pt
                                        ,1
                                        ,getdate()
                                        ,1
                                        ,getdate())
                    END

		                set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Auction Deposit')

                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctiondeposit')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,1
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

	
	                IF NOT EXISTS (SELECT 1 FROM  [ReceiptType] WHERE [Description] = 'Auction Payment')
                    BEGIN
                            INSERT INTO [ReceiptType]
                                        ([Description]
                                        ,[Sequence]
						                ,[ProgramControl]
						                ,[Active]
						                ,[PartyTypeId]
                                        ,[CreateByUserId]
                                        ,[CreateDate]
                                        ,[ModifyByUserId]
                                        ,[ModifyDate])
                                VALUES
                                        ('Auction Payment'
                                        ,4
						                ,'BuyerAuctionPayment'
						                ,1
						                ,@pt
                                        ,1
                                        ,getdate()
                                        ,1
                                        ,getdate())
                    END


		                set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Auction Payment')

                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionpayment')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,1
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

	                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionclerkfee')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,2
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'auctionregistryfee')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,3
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.18')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,4
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

	                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'landsavailabletotal')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,5
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'landsavailableinterest')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,6
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

		                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'recording')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,7
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

		                set @fee=(select id FROM  [Fee] WHERE active=1 and [programcontrol] = 'docstampsdeed')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE  [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,8
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

	                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'misc')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,9
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end











	                set @pt=(select id from PartyType where ProgramControl='owner')
	                IF NOT EXISTS (SELECT 1 FROM  [ReceiptType] WHERE [Description] = 'Redeemed')
                    BEGIN
                            INSERT INTO [ReceiptType]
                                        ([Description]
                                        ,[Sequence]
						                ,[ProgramControl]
						                ,[Active]
						                ,[PartyTypeId]
                                        ,[CreateByUserId]
                                        ,[CreateDate]
                                        ,[ModifyByUserId]
                                        ,[ModifyDate])
                                VALUES
                                        ('Redeemed'
                                        ,5
						                ,'OwnerRedeemed'
						                ,1
						                ,@pt
                                        ,1
                                        ,getdate()
                                        ,1
                                        ,getdate())
                    END


		                set @parent = (select id FROM  [ReceiptType] WHERE [Description] = 'Redeemed')

                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.19.2')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,1
				                   ,1
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

	                set @fee=(select id FROM  [Fee] WHERE [programcontrol] = 'dr513.19')
                IF NOT EXISTS (SELECT 1 FROM  [ReceiptTypeFee] WHERE [ReceiptTypeId] = @parent and [FeeId]=@fee)
                    BEGIN
		                INSERT INTO [ReceiptTypeFee]
				                   ([ReceiptTypeId]
				                   ,[FeeId]
				                   ,[Sequence]
				                   ,[StopWhenFound]
				                   ,[CreateByUserId]
				                   ,[CreateDate]
				                   ,[ModifyByUserId]
				                   ,[ModifyDate])
			                 VALUES
				                   (@parent
				                   ,@fee
				                   ,1
				                   ,0
				                   ,1
				                   ,GETDATE()
				                   ,1
				                   ,GETDATE())
	                end

	                set @pt=0
	                IF NOT EXISTS (SELECT 1 FROM  [ReceiptType] WHERE [Description] = 'Miscellaneous')
                    BEGIN
                            INSERT INTO [ReceiptType]
                                        ([Description]
                                        ,[Sequence]
						                ,[ProgramControl]
						                ,[Active]
						                ,[PartyTypeId]
                                        ,[CreateByUserId]
                                        ,[CreateDate]
                                        ,[ModifyByUserId]
                                        ,[ModifyDate])
                                VALUES
                                        ('Miscellaneous'
                                        ,6
						                ,'Miscellaneous'
						                ,1
						                ,@pt
                                        ,1
                                        ,getdate()
                                        ,1
                                        ,getdate())
                    END


                --declare @id int       
                --declare @role int

                --set @role = (select id from [Role] where RoleName='Admin')

                --set @id = (select id from [right] where rightname='ReceiptWorkspace')

                --INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                --                VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

                --set @id = (select id from [right] where rightname='CheckRequestWorkspace')

                --INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                --                VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())
			   
                --set @id = (select id from [right] where rightname='AuctionWorkspace')

                --INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                --                VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())
                
                        ";
            // The DECLAREd variables are scoped to a single batch, so the script relies on running
            // as one batch. If it were split, @pt, @parent and @fee would be undeclared in the
            // later parts. The string is an interpolated verbatim literal, so any brace added to
            // the SQL must be written doubled.
            ExecuteSQL(str);
            // Reached only when ExecuteSQL returns normally. There is no catch, so an exception
            // from running the script reaches the caller instead of producing false. The constant
            // true says nothing about how many rows were written, and it is also returned on a
            // rerun where every existence check finds its row and nothing is inserted.
            return true;
        }
        

    }
}
