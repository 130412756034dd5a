/*
 * Applies two numbered data upgrades to the database as raw T-SQL batches, each held in a verbatim
 * string and passed to ExecuteSQL. UpdateToVersion219 makes sure twenty named rights exist in the
 * Right table and links each one to the role named Admin through RoleRight. UpdateToVersion220
 * then cuts RoleRight down to the pairings held by a role named Admin. After both have run in
 * number order, the only role-to-right links left are Admin ones, and the rights added by 219 are
 * among them. Neither method takes arguments or reads anything back, and both return true once
 * their batch has been executed.
 */
using System.Data.SqlClient;
using System.Linq;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Infrastructure.Repositories
{
    public partial class DBChangesRepository : IDBChangesRepository
    {
        /// <summary>
        /// Grants the Admin role twenty administration rights, creating any right row that is
        /// missing first. The whole job is one SQL batch, so it relies on ExecuteSQL running that
        /// batch on the database. The method never inspects the data itself; every decision, such
        /// as whether a right already exists, is made inside the SQL. Callers get true whenever
        /// ExecuteSQL returns normally.
        /// </summary>
        public bool UpdateToVersion219()
        {
            // The batch declares @role and @id once, fills @role with the id of the Admin role,
            // and then repeats one pattern per right name. It inserts a Right row only if no row
            // with that RightName exists, sets @id to that right's id, and inserts a RoleRight row
            // pairing @role with @id. For example, if Admin_Fees already exists with id 40 and
            // Admin has id 3, no Right row is added and RoleRight gains (3, 40). The RoleRight
            // insert has no existence check, so it runs on every execution. @id is overwritten in
            // each block.
            string sql = @"
 
                 
                				declare @id int       
                declare @role int
				set @role = (select id from [Role] where RoleName='Admin')
				

                IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_AuctionDates')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_AuctionDates'
                                       ,'Admin_AuctionDates'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_AuctionDates')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

			    IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_DocumentType')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_DocumentType'
                                       ,'Admin_DocumentType'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_DocumentType')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_PartyLookups')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_PartyLookups'
                                       ,'Admin_PartyLookups'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_PartyLookups')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())
							    
			 IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_PartyTypes')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_PartyTypes'
                                       ,'Admin_PartyTypes'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_PartyTypes')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_Sheriffs')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_Sheriffs'
                                       ,'Admin_Sheriffs'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_Sheriffs')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_Statuses')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_Statuses'
                                       ,'Admin_Statuses'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_Statuses')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_Settings')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_Settings'
                                       ,'Admin_Settings'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_Settings')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_Users')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_Users'
                                       ,'Admin_Users'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_Users')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_Rights')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_Rights'
                                       ,'Admin_Rights'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_Rights')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_Roles')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_Roles'
                                       ,'Admin_Roles'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_Roles')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_SequenceNumbers')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_SequenceNumbers'
                                       ,'Admin_SequenceNumbers'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_SequenceNumbers')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_Reports')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_Reports'
                                       ,'Admin_Reports'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_Reports')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_TaskTypes')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_TaskTypes'
                                       ,'Admin_TaskTypes'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_TaskTypes')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_LoadTests')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_LoadTests'
                                       ,'Admin_LoadTests'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_LoadTests')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_Fees')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_Fees'
                                       ,'Admin_Fees'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_Fees')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_FeeActions')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_FeeActions'
                                       ,'Admin_FeeActions'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_FeeActions')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_GLNumbers')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_GLNumbers'
                                       ,'Admin_GLNumbers'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_GLNumbers')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_PaymentTypes')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_PaymentTypes'
                                       ,'Admin_PaymentTypes'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_PaymentTypes')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_ReceiptTypes')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_ReceiptTypes'
                                       ,'Admin_ReceiptTypes'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_ReceiptTypes')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							     IF NOT EXISTS (SELECT 1 FROM [Right] WHERE RightName = 'Admin_CheckRequests')
                  BEGIN
                         INSERT INTO [Right]
                                       ([RightName]
                                       ,[RightDescription]
                                       ,[CreateByUserId]
                                       ,[CreateDate]
                                       ,[ModifyByUserId]
                                       ,[ModifyDate])
                               VALUES
                                       ('Admin_CheckRequests'
                                       ,'Admin_CheckRequests'
                                       ,1
                                       ,getdate()
                                       ,1
                                       ,getdate())
                END
				
                set @id = (select id from [right] where rightname='Admin_CheckRequests')

                INSERT INTO  [RoleRight]( [RoleId],[RightId] ,[CreateByUserId] ,[CreateDate] ,[ModifyByUserId] ,[ModifyDate])
                               VALUES   (   @role     ,   @id      ,   1             , getdate()   ,   1             , getdate())

							 

                
                        ";            

            // The batch is sent in a single call because T-SQL variables live only for the batch
            // that declares them. If the blocks were split into separate executions, @role and @id
            // would no longer exist in the later ones. Statements run in text order, so each right
            // is created before its id is read, and its id is read before the RoleRight insert
            // uses it.
            ExecuteSQL(sql);
            // The method has no failure path of its own. It reports true as soon as ExecuteSQL
            // returns, whatever rows the batch actually touched.
            return true;
        } 


        /// <summary>
        /// Removes every role-to-right link except those held by a role named Admin. It takes away
        /// rights from all other roles while leaving the Right rows themselves untouched. Running
        /// it after UpdateToVersion219 keeps the pairings that method added, because they all use
        /// the Admin role id. Running it again has no further effect unless new non-Admin links
        /// have been added in between.
        /// </summary>
        public bool UpdateToVersion220()
        {
            // The delete keeps a row only when its roleid appears in the list of ids of roles
            // named Admin. For example, with Admin id 1 and another role id 2, rows (1,5), (2,5)
            // and (2,7) leave only (1,5). If no role is named Admin, the list is empty and every
            // row with a non-null roleid is deleted. A row whose roleid is NULL is never deleted,
            // because comparing NULL with NOT IN yields unknown rather than true. If several roles
            // are named Admin, the links of all of them are kept.
            string sql = @"
 
                 delete from roleright where roleid not in (select id from [role] where rolename='Admin')
                
                        ";

            // The delete is a single statement with no variables, so it runs as one batch. Whether
            // it is wrapped in a transaction depends on how ExecuteSQL runs it.
            ExecuteSQL(sql);
            // As in UpdateToVersion219, the method reports true once ExecuteSQL returns, without
            // checking how many rows were removed.
            return true;
        }
    }
}
