/*
 * Acts as a single shared entry point that web-facing cart, checkout and image code uses to reach
 * the back-end services. Each service property returns the object from ProxyLocator.Service()
 * typed as one interface. Cart operations wrap an order in a ReceiptPostParams through
 * GetReceiptEntity, change its documents or payments, and pass it to PostandRetryAsNeeded. That
 * method retries SaveOrderReceipt, reloads the order and receipt after a failed GL post, and
 * reports failures in the entity rather than throwing. Fee work depends on the static
 * FeeCalculation tables, which either InitFeeCalculationClass copy fills only when a table is
 * empty or a reload is asked. GetImage turns a "file#reference" string into a search and writes
 * either a multi-page TIFF or a text note.
 */
using Dalvaza.Application.MainModule;
using Dalvaza.Application.MainModule.BookTypeManagement;
using Dalvaza.Application.MainModule.DocumentTypeManagement;
using Dalvaza.Application.MainModule.ExportManagementService;
using Dalvaza.Application.MainModule.FeeManagementService;
using Dalvaza.Application.MainModule.GlobalService;
using Dalvaza.Application.MainModule.OrderManagementService;
using Dalvaza.Application.MainModule.QueryManagementService;
using Dalvaza.Application.MainModule.RightsManagementService;
using Dalvaza.Application.MainModule.RoleManagementService;
using Dalvaza.Application.MainModule.SearchManagementService;
using Dalvaza.Application.MainModule.WorkerService;
using Dalvaza.Domain.MainModule.Entities;
using Dalvaza.Domain.MainModule.Entities.Business;
using Dalvaza.ServiceAgents;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Infrastructure.CrossCutting.Utilities.TimeDelay;
using System.Windows.Forms;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using System.IO;
using Dalvaza.Domain.MainModule.Entities.Business.Aggregates.Payment;


namespace TaxDeedLink
{
   /// <summary>
   /// A lazy singleton reached through Instance(). The protected constructor stops other classes
   /// from creating it with new, though subclasses still can. Main&lt;T&gt;, used throughout for
   /// entity lookups, is a separate generic type and not this class.
   /// </summary>
   internal class Main
    {
        /// <summary>
        /// Holds the one instance handed out by Instance(). It is null until the first call.
        /// </summary>
        private static Main instance;

        protected Main() { }

        public static Main Instance()
        {
            // The instance is created on the first call, and every later call returns that same
            // object.
            if (instance == null)
            { instance = new Main(); }
            return instance;
        }

        #region Modified Service Calls
        /// <summary>
        /// Set the document type of every document on the order
        /// </summary>
        public void SetOrderDocTypes(Order order)
        {
            // Every document on the order, whatever its kind, gets its DocType replaced by a fresh
            // lookup on its DocumentTypeId.
            foreach (Document doc in order.Documents)
            { SetDocumentType(doc); }
        }

        /// <summary>
        /// Set the document type of the document
        /// </summary>
        public void SetDocumentType(Document doc)
        {
            doc.DocType = Main<DocumentType>.GetById(doc.DocumentTypeId);
        }

        /// <summary>
        /// Ensure all Child Docs with Parent Id have their source data loaded
        /// </summary>
        public void EnsureAllChildDocsLoaded(Order order)
        {
            foreach (Document doc in order.Documents)
            {
                EnsureChildDocLoaded(doc);
            }
        }
        /// <summary>
        /// Ensure Child Doc with Parent Id have their source data loaded
        /// </summary>
        public void EnsureChildDocLoaded(Document doc)
        {
            // A load happens only when all three conditions hold: the document is flagged as a
            // child, it has no source yet, and it has a ParentDocId above zero. A null ParentDocId
            // counts as 0 and is skipped. Once a source is set, later calls do nothing, so
            // repeating this over a whole order is cheap.
            if (doc.IsChildDoc && doc.ChildDocSource() == null && doc.ParentDocId.GetValueOrDefault(0) > 0)
            {
                Document parentDoc = Instance().OrderService.GetDocumentById(doc.ParentDocId.Value);
                // The parent is fetched through OrderService and converted to a DTO before it is
                // stored as the child's inner source.
                doc.SetChildDocInnerSource(DocumentDTO.GetDTOFromDomainEntity(parentDoc));
            }
        }

        /// <summary>
        /// Ensure all Search type Docs data loaded
        /// </summary>
        public void EnsureAllSearchDocsLoaded(Order order)
        {
            foreach (Document doc in order.Documents)
            {
                EnsureSearchDocLoaded(doc);
            }
        }

        /// <summary>
        /// Ensure Search type Doc data loaded
        /// </summary>
        public void EnsureSearchDocLoaded(Document doc)
        {
            // This applies the same guard as the child-document case: it acts only on a search
            // document with no source and a SearchDocumentId above zero. With SearchDocumentId 0
            // or null, the document is left untouched.
            if (doc.IsSearchDoc() && doc.Source() == null && doc.SearchDocumentId.HasValue && doc.SearchDocumentId.Value > 0)
            {
                Document searchDoc = Instance().OrderService.GetDocumentById(doc.SearchDocumentId.Value);
                // The flag is set on the fetched document before conversion so that the DTO built
                // from it carries the flag.
                searchDoc.ActingAsSearchDocData = true;
                doc.SetInnerSource(DocumentDTO.GetDTOFromDomainEntity(searchDoc));
            }

        }
        #endregion

        /// <summary>
        /// Get the active web user
        /// </summary>
        public WebUser ActiveWebUser
        {
            get
            {
                // The value is read from the global active connection on every access, so it
                // follows any change of connection or login.
                return GlobalConnectionSingleton.GetInstance().ActiveConnection.LoggedinWebUser();
            }
        }
        /// <summary>
        /// Is there an active connection for web 
        /// </summary>
        public bool IsWebUserLoggedIn
        {
            get
            {
                return GlobalConnectionSingleton.GetInstance().ActiveConnection.IsWebUserLoggedOn;

            }
        }

        /// <summary>
        /// The lookup goes through RightService, using the email exactly as given.
        /// </summary>
        public WebUser GetWebUserByEmail(string email)
        { return Instance().RightService.GetByEMail(email); }

        public bool ShowCart
        {
            get
            {
                // This needs both the e-commerce setting and a logged-in web user. GetSettingValue
                // reloads every setting each time it is read.
                return this.GetSettingValue.GetECommerce() && this.IsWebUserLoggedIn;
            }
        }


        #region Helper Functions
        /// <summary>
        /// Stores a month count as the quantity of the first fee on the first document, then
        /// recalculates that document's fees. For example, months = 3 sets Quantity to 3.0 before
        /// UpdateFees runs.
        /// </summary>
        public void SetMonthsToSubscribe(Order monthlyOrder, int months)
        {
            // we have to do this because we need to pass in this value after we have posted the order.
            // we need to do this because a monthly subscription has only one month.
            if (monthlyOrder.Documents.Count == 0) throw new Exception("Missing Document on Order");
            // Both guards throw before anything on the order is changed, so a failed call leaves
            // the order as it was.
            if (monthlyOrder.Documents[0].DocumentFees.Count == 0) throw new Exception("Missing Document Fee on Order");

            DocumentFee df = monthlyOrder.Documents[0].DocumentFees[0];

            // The fee tables must be loaded before CheckDocumentFee uses them. The fee is checked
            // first, then its quantity is set, then fees are updated.
            Main.InitFeeCalculationClass();
            FeeCalculation.CheckDocumentFee(df);

            df.Quantity = Convert.ToDecimal(months);
            monthlyOrder.Documents[0].UpdateFees();
        }

        /// <summary>
        /// Follows the same steps as SetMonthsToSubscribe, but the deposit amount itself becomes
        /// the fee quantity. For example, amount 250.00 gives Quantity 250.00.
        /// </summary>
        public void SetEscrowDeposit(Order depositOrder, decimal amount)
        {
            // we have to do this because we need to pass in this value after we have posted the order.
            if (depositOrder.Documents.Count == 0) throw new Exception("Missing Document on Order");
            if (depositOrder.Documents[0].DocumentFees.Count == 0) throw new Exception("Missing Document Fee on Order");

            DocumentFee df = depositOrder.Documents[0].DocumentFees[0];

            // The fee tables are loaded before the fee is checked, as in SetMonthsToSubscribe.
            Main.InitFeeCalculationClass();
            FeeCalculation.CheckDocumentFee(df);

            df.Quantity = amount;
            depositOrder.Documents[0].UpdateFees();
        }
        #endregion

        #region Cart
        /// <summary>
        /// Duplicates are checked against SearchDocumentId, the same key RemoveDocFromCart
        /// matches on. Keep these two keys in mind when changing either method. A duplicate
        /// returns null without saving.
        /// </summary>
        public ReceiptPostParams AddDocToCart(Order cart, long id)
        {
            // Scans the existing documents for the same SearchDocumentId. A match ends the call
            // before anything is added or saved.
            foreach (Document doc in cart.Documents)
            {
                if (doc.SearchDocumentId == id) return null;
            }


            // The new search document has its source loaded before UpdatePropsFromSearchDoc runs,
            // so its properties are copied from the fetched document.
            Document d = cart.AddSearchDocument(id);
            Instance().EnsureSearchDocLoaded(d);

            d.UpdatePropsFromSearchDoc();

            // The copy fee code comes from settings: one code for subscribers and another for
            // other web users. AddFee then looks the fee up by that code.
            if (ActiveWebUser.IsSubscriber)
                { AddFee(d, this.GetSettingValue.GetWebSubscriberCopyFee()); }
            else
                { AddFee(d, this.GetSettingValue.GetWebUserCopyFee()); } 

            // The cart is saved right away with no GL operation. The saved order and any failure
            // message are returned to the caller in the entity.
            ReceiptPostParams entity = PostandRetryAsNeeded(GetReceiptEntity(cart));
            // Assigning to cart changes only this local parameter, not the caller's variable.
            // Callers must read the saved order from entity.Order.
            cart = entity.Order;

            return entity;
        }

        /// <summary>
        /// If no document matches, nothing is deleted, but the cart is still saved. The saved order
        /// and any failure message are returned in the entity.
        /// </summary>
        public ReceiptPostParams RemoveDocFromCart(Order cart, long id)
        {
            Document doc = null;
            // Only the first document with a matching SearchDocumentId is removed, because the
            // loop breaks on the first hit.
            foreach (Document d in cart.Documents)
            {
                if (d.SearchDocumentId == id)
                {
                    doc = d;
                    break;
                }
            }

            if (doc != null) cart.DeleteDocument(doc);

            // The cart is saved even when nothing was removed. As in AddDocToCart, the
            // reassignment below affects only the local parameter.
            ReceiptPostParams entity = PostandRetryAsNeeded(GetReceiptEntity(cart));
            cart = entity.Order;
            return entity;
        }

        /// <summary>
        /// Retries the save up to TimeDelay.DefaultNumberofRetries times, with no delay, no reload
        /// and no decline check. Returns the saved result; the last failure is thrown to the caller.
        /// </summary>
        public ReceiptPostParams SaveOrderReceipt(ReceiptPostParams entity)
        {
            // Counts failed calls. With DefaultNumberofRetries = 3, three failures in a row mean
            // three attempts, and then the third exception is rethrown. If the setting is 0 or
            // less, a single failure is rethrown at once.
            int iNumRetrysPerformed = 0;

            do
            {
                try
                {
                    entity = Instance().OrderService.SaveOrderReceipt(entity);
                }
                catch (Exception)
                {
                    iNumRetrysPerformed++;
                    // A bare throw rethrows the original exception with its stack trace.
                    if (iNumRetrysPerformed >= TimeDelay.DefaultNumberofRetries) throw;
                    continue;
                }
                // Reached only after a successful save, which ends the loop.
                break;
            } while (iNumRetrysPerformed < TimeDelay.DefaultNumberofRetries);

            return entity;
        }

        /// <summary>
        /// Fills the seven static FeeCalculation tables. Each table is fetched only when it is null
        /// or empty, or when reload is true. For example, if Fees is loaded and Rates is empty,
        /// only Rates is fetched. A table the service returns empty is fetched again on every call.
        /// DomainServiceCalls has an identical copy that fills the same static fields.
        /// </summary>
        public static void InitFeeCalculationClass(bool reload = false)
        {
            if (FeeCalculation.Fees == null || FeeCalculation.Fees.Count == 0 || reload)
            {
                FeeCalculation.Fees = Instance().FeeService.GetAllFees();
            }
            if (FeeCalculation.DocTypeFees == null || FeeCalculation.DocTypeFees.Count == 0 || reload)
            {
                FeeCalculation.DocTypeFees = Main<DocumentTypeFee>.GetAll();
            }
            if (FeeCalculation.PaymentTypes == null || FeeCalculation.PaymentTypes.Count == 0 || reload)
            {
                FeeCalculation.PaymentTypes = Main<PaymentType>.GetAll();
            }
            if (FeeCalculation.Settings == null || FeeCalculation.Settings.Count == 0 || reload)
            {
                FeeCalculation.Settings = Main<Setting>.GetAll();
            }
            if (FeeCalculation.Rates == null || FeeCalculation.Rates.Count == 0 || reload)
            {
                FeeCalculation.Rates = Main<Rate>.GetAll();
            }
            if (FeeCalculation.Jurisdictions == null || FeeCalculation.Jurisdictions.Count == 0 || reload)
            {
                FeeCalculation.Jurisdictions = Main<Jurisdiction>.GetAll();
            }
            if (FeeCalculation.JurisdictionRates == null || FeeCalculation.JurisdictionRates.Count == 0 || reload)
            {
                FeeCalculation.JurisdictionRates = Main<JurisdictionRate>.GetAll();
            }
        }


        public ReceiptPostParams GetReceiptEntity(Order order)
        {
            ReceiptPostParams entity = new ReceiptPostParams();
            entity.Location = "Web";
            // A null order looks up the receipt for order id 0.
            entity.Receipt = Instance().OrderService.GetReceiptForOrder(order == null ? 0 : order.Id);
            // The order is placed in a one-element Orders list. PostandRetryAsNeeded later
            // replaces element 0 when it reloads the order.
            entity.Orders = new List<Order>() { order };
            entity.Order.DataInGoodState = true;
            entity.LoggedInUser = GlobalConnectionSingleton.GetInstance().ActiveConnection.UserID;
            // NONE makes PostandRetryAsNeeded skip its order and receipt reload after a failed
            // save. It only retries, with delays.
            entity.GLOperation = ReceiptGLOperation.NONE;

            return entity;
        }

        /// <summary>
        /// Requires at least one payment and a zero balance. The post is done with GLOperation POST
        /// so that a failure reloads the order and receipt. Documents and their types are then
        /// loaded on the posted order, and the posted entity is returned so the caller can check
        /// Receipt.ProcessMessage and PostExceptionMessage.
        /// </summary>
        public ReceiptPostParams CheckoutCart(ReceiptPostParams entity)
        {
            // Both checks throw before anything is posted or changed.
            if (entity.Receipt.ReceiptPayments.Count() == 0) throw new Exception("Cannot Checkout - no payments");

            if (entity.Balance() != 0) throw new Exception("Cannot Checkout - balance outstanding");

            entity.GLOperation = ReceiptGLOperation.POST;
            // The fee tables are loaded before posting.
            Main.InitFeeCalculationClass();
            entity = PostandRetryAsNeeded(entity);
            // This runs on the order in the returned entity, which may be a reloaded copy after a
            // failed post, so search documents and types are loaded on whatever the caller will
            // see.
            EnsureAllSearchDocsLoaded(entity.Order);
            SetOrderDocTypes(entity.Order);
            return entity;
        }

        /// <summary>
        /// Builds, but does not post, a receipt carrying a single credit payment for the whole
        /// balance. Usually the result is then passed to CheckoutCart, which needs a zero balance
        /// and at least one payment.
        /// </summary>
        public ReceiptPostParams AddCreditCardPayment(Order cart, CreditCardInformation creditCardInfo)
        {
            // Both a missing card object and an empty card number are rejected before any save
            // happens.
            if (creditCardInfo == null || creditCardInfo.CardNumber.IsEmpty()) throw new Exception("Missing Credit Card Info");

            ReceiptPostParams entity;

            // An order with Id 0 has not been saved yet. It is saved first so that a receipt
            // exists for it, and the saved order replaces the local cart.
            if (cart.Id == 0)
            {
                entity = PostandRetryAsNeeded(GetReceiptEntity(cart));
                cart = entity.Order;
            }

            // A fresh entity is built from the saved order, so the receipt is read again from the
            // service.
            entity = GetReceiptEntity(cart);
            entity.ComingFromWeb = true;
            if (entity.Receipt == null) throw new Exception("Cart Is Empty");
            // Earlier payments are cleared, so repeated calls never stack payments. The new
            // payment always gets Seq 1.
            entity.Receipt.ReceiptPayments.Clear();
            ReceiptPayment rp = ReceiptPayment.CreateNew();

            // Picks the first payment type whose trimmed ProgramControl matches CREDITONLINE,
            // ignoring case.
            PaymentType pt = Main<PaymentType>.GetAll().Where(t => t.ProgramControl.NullSafeTrim().ToLower() == "CREDITONLINE".ToLower()).FirstOrDefault();
            rp.PaymentTypeId = pt.Id;
            rp.GLNumberId = pt.GLNumberId;

            // The amount is the entity's balance, read just before the payment is added. For
            // example, a balance of 42.50 gives a single payment of 42.50.
            rp.PaymentAmount = entity.Balance();
            entity.Receipt.ReceiptPayments.Add(rp);
            rp.Seq = entity.Receipt.ReceiptPayments.Count;

            rp.CreditInfo = creditCardInfo;

            return entity;
        }

        /// <summary>
        /// Follows the same steps as AddCreditCardPayment, but first requires that the agent's
        /// escrow can cover the cart. The payment uses the type whose ProgramControl is "escrow",
        /// and no card data is attached.
        /// </summary>
        public ReceiptPostParams AddEscrowPayment(Order cart)
        {
            if (!AgentCanPayCartWithEscrow(cart)) throw new Exception("Agent Cannot pay cart");

            ReceiptPostParams entity;

            if (cart.Id == 0)
            {
                entity = PostandRetryAsNeeded(GetReceiptEntity(cart));
                cart = entity.Order;
            }

            entity = GetReceiptEntity(cart);
            entity.ComingFromWeb = true;
            if (entity.Receipt == null) throw new Exception("Cart Is Empty");
            entity.Receipt.ReceiptPayments.Clear();
            ReceiptPayment rp = ReceiptPayment.CreateNew();

            PaymentType pt = Main<PaymentType>.GetAll().Where(t => t.ProgramControl.NullSafeTrim().ToLower() == "escrow").FirstOrDefault();
            rp.PaymentTypeId = pt.Id;
            rp.GLNumberId = pt.GLNumberId;

            rp.PaymentAmount = entity.Balance();
            entity.Receipt.ReceiptPayments.Add(rp);
            rp.Seq = entity.Receipt.ReceiptPayments.Count;

            return entity;
        }

        public bool AgentCanPayCartWithEscrow(Order cart)
        {
            // A null cart, or a cart with no agent id or an id of 0 or less, can never pay from
            // escrow.
            if (cart == null || cart.AgentId.GetValueOrDefault(0) <= 0) return false;

            // The entity is built only to read the cart's outstanding balance.
            ReceiptPostParams entity = GetReceiptEntity(cart);

            Agent agent = Main<Agent>.GetById(cart.AgentId.GetValueOrDefault(0));

            // Paying must leave the escrow balance at or above the agent's minimum. For example,
            // with an escrow balance of 500, a cart balance of 120 and a minimum of 400, the
            // result is 380, which is below 400, so this returns false. With a minimum of 300 it
            // returns true. Missing values count as zero, and a missing permission flag counts as
            // false.
            if (agent.CanEscrowPayment.GetValueOrDefault(false) &&
                (agent.EscrowBalance.GetValueOrDefault(decimal.Zero) - entity.Balance()) >= agent.MinAllowedEscrowBalance.GetValueOrDefault(decimal.Zero))
                return true;
            else
                return false;
           
        }
		//Checks the balance of an agent's escrow acct   
        public decimal AgentEscrowBalance(Order cart)
        {
            // Returns zero for a null cart, a cart without an agent, or an agent with no stored
            // balance. Callers cannot tell these cases from a real zero balance.
            if (cart == null || cart.AgentId.GetValueOrDefault(0) <= 0) return decimal.Zero;

            Agent agent = Main<Agent>.GetById(cart.AgentId.GetValueOrDefault(0));

            return agent.EscrowBalance.GetValueOrDefault(decimal.Zero);

        }

        public decimal AgentEscrowBalanceMinimum(Order cart)
        {
            // Returns zero on the same conditions as AgentEscrowBalance.
            if (cart == null || cart.AgentId.GetValueOrDefault(0) <= 0) return decimal.Zero;

            Agent agent = Main<Agent>.GetById(cart.AgentId.GetValueOrDefault(0));

            return agent.MinAllowedEscrowBalance.GetValueOrDefault(decimal.Zero);

        }

        public bool AgentCanEscrow(Order cart)
        {
            // Returns only the agent's permission flag. Unlike AgentCanPayCartWithEscrow, this
            // ignores balances.
            if (cart == null || cart.AgentId.GetValueOrDefault(0) <= 0) return false;

            Agent agent = Main<Agent>.GetById(cart.AgentId.GetValueOrDefault(0));
            return agent.CanEscrowPayment.GetValueOrDefault(false);

        }


        #endregion

        #region Entity Work
        public void AddFee(Document doc, string feeName)
        {
            // A new DocumentFee is created for each call. Calling twice with the same code adds
            // two fee lines.
            DocumentFee copyFee = DocumentFee.CreateNew();
            // The fee code is matched ignoring case against every fee. An unknown code leaves
            // FeeId null, but the fee line is still added and checked.
            Fee fee = Main<Fee>.GetAll().FirstOrDefault(x => x.Code.ToUpper() == feeName.ToUpper());
            copyFee.FeeId = fee == null ? (long?)null : fee.Id;
            doc.DocumentFees.Add(copyFee);
            // The DomainServiceCalls version loads the fee tables before checking the fee.
            // UpdateFees then recalculates the document totals.
            DomainServiceCalls.CheckDocumentFee(copyFee);
            doc.UpdateFees();
        }
        #endregion

        #region Application Service Wrappers



        #region Right Service Wrapper
        public bool DoesHavePermission(RightConstants permission)
        {
            // The permission is sent as the enum member's name and checked for the active
            // connection's user.
            return Instance().RightService.DoesHavePermission(permission.ToString(), GlobalConnectionSingleton.GetInstance().ActiveConnection.UserID);
        }

        public bool DoesHavePermission(string permission)
        {
            return Instance().RightService.DoesHavePermission(permission, GlobalConnectionSingleton.GetInstance().ActiveConnection.UserID);
        }

        #endregion


        #region Global Service
        private IDalvazaPresentationServices Service
        {
            // ProxyLocator.Service() is called on every access. Every service property below
            // returns this value typed as its own interface.
            get { return ProxyLocator.Service(); }
        }

        public DalvazaConnection ServiceAgentActiveConnection
        {
            get { return GlobalConnectionSingleton.GetInstance().ActiveConnection; }

        }

        public string CurrentConnectionName
        {
            get { return this.ServiceAgentActiveConnection.FriendlyConnectionName; }
        }

        public string CurrentLoggedInUser
        {
            get
            {
                return ServiceAgentActiveConnection.UserName;
            }
        }

        public DalvazaConnection Logon(DalvazaConnection connection)
        {
            return GlobalConnectionSingleton.GetInstance().Logon(connection, false);
        }

        public void SetActiveConnection(string connection)
        {
            // Accepts an XML string of the kind GetActiveConnection returns.
            GlobalConnectionSingleton.GetInstance().SetActiveConnectionFromXML(connection);
        }

        public string GetActiveConnection()
        {
            return GlobalConnectionSingleton.GetInstance().ActiveConnection.ToXML();
        }

        public Setting.Retriever GetSettingValue
        {
            get
            {
                // Every setting is fetched again on each read, and nothing is cached here.
                List<Setting> settings = Main<Setting>.GetAll();
                return new Setting.Retriever(settings);
            }
        }
        #endregion

        #region IAbbreviationApplicationService
        public IAbbreviationApplicationService AbbreviationService
        {
            get
            {
                return Service;
            }
        }
        #endregion

        #region IBookTypeManagementService
        public IBookTypeManagementService BookTypeService
        {
            get
            {
                return Service;
            }
        }

        #endregion

        #region IDocumentTypeManagementService
        public IDocumentTypeManagementService DocTypeService
        {
            get
            {
                return Service;
            }
        }

        #endregion

        #region IFeeCalculationService
        public IFeeManagementService FeeService
        {
            get
            {
                return Service;
            }
        }

        #endregion

        #region IOrderService
        public IOrderService OrderService
        {
            get
            {
                return Service;
            }
        }

        #endregion

        #region IQueryManagementservice
        public IQueryManagementservice QueryService
        {
            get
            {
                return Service;
            }
        }

        #endregion

        #region IRoleManagementService
        public IRoleManagementService RoleService
        {
            get
            {
                return Service;
            }
        }

        #endregion

        #region ISearchService
        public ISearchService SearchService
        {
            get
            {
                return Service;
            }
        }


        #endregion

        #region IExportService
        public IExportService ExportService
        {
            get
            {
                return Service;
            }
        }

        #endregion

        #region RightsManagementService
        public IRightsManagementService RightService
        {
            get
            {
                return Service;
            }
        }
        #endregion


        #region IGlobalService
        public IGlobalService GlobalService
        {
            get
            {
                return Service;
            }
        }

        #endregion

        #region IWorkerService
        public IWorkerService WorkerService
        {
            get
            {
                return Service;
            }
        }

        #endregion

        #region IAlphaIndexService
        public IAlphaIndexService AlphaIndexService
        {
            get
            {
                return Service;
            }
        }

        #endregion

        #endregion

        #region Helper Functions

        /// <summary>
        /// Saves the receipt and handles failures in the returned entity. On success,
        /// RetriesPerformed is the number of failed attempts and PostExceptionMessage is empty.
        /// After a failure, the order and then the receipt are reloaded if GLOperation is above
        /// NONE. A decline returns at once. Any other failure is retried after ProcessTimeDelay up
        /// to DefaultNumberofRetries times. For example, with 3 retries and a NONE operation, four
        /// failures give four attempts, delays 1, 2 and 3, and an "Exceed Retrys" message. Errors
        /// that end the attempts are reported in the entity instead of being thrown.
        /// </summary>
        public static ReceiptPostParams PostandRetryAsNeeded(ReceiptPostParams entity, bool allowUserRetry = false)
        {
            int iNumRetrysOnDataBadState = 0;
            int iNumRetrysPerformed = 0;

            bool cardDeclined = false;

            do
            {
                try
                {
                    TraceLogging.LogInfo("Calling SaveOrderReceipt  iNumRetrysPerformed = " + iNumRetrysPerformed + " ********");

                    entity = Instance().OrderService.SaveOrderReceipt(entity);

                    // A non-empty ProcessMessage means the card was declined. The decline is
                    // flagged and then thrown so that it goes through the same catch as any other
                    // failure.
                    if (!entity.Receipt.ProcessMessage.IsEmpty())
                    {
                        cardDeclined = true;
                        TraceLogging.LogInfo("CreditCardException: " + entity.Receipt.ProcessMessage);
                        throw new Exception(entity.Receipt.ProcessMessage);
                    }
                }
                catch (Exception PostException)
                {
                    // Only GL operations, such as CheckoutCart's POST, cause a reload. Cart saves
                    // built by GetReceiptEntity use NONE and go straight to the retry steps.
                    if (entity.GLOperation > ReceiptGLOperation.NONE)
                    {
                        TraceLogging.LogInfo("Data In Bad State Exception=" + PostException.ToString());

                        try
                        {
                            //Repost the entity and try again  may require refreshing entity
                            iNumRetrysOnDataBadState = 0;
                            // The order is reloaded first. The receipt lookup below uses the
                            // reloaded order's Id.
                            do
                            {
                                try
                                {
                                    // Element 0 of Orders is replaced with a fresh copy of the
                                    // order. The entity is then posted again on the next pass of
                                    // the outer loop.
                                    entity.Orders[0] = Instance().OrderService.GetOrder(entity.Order.Id);
                                    entity.DataReloaded = true;
                                    TraceLogging.LogInfo("Data In Bad State - Reloaded Order");
                                    break;
                                }
                                catch (Exception LoadException)
                                {
                                    // Reload attempts happen immediately, with no delay. With
                                    // DefaultNumberofRetries = 3, up to four loads are tried
                                    // before the last error is wrapped and thrown.
                                    if (iNumRetrysOnDataBadState < TimeDelay.DefaultNumberofRetries)
                                    {
                                        TraceLogging.LogInfo("Data In Bad State - Retry Load Order #" + iNumRetrysOnDataBadState + " Exception=" + LoadException.ToString());
                                        iNumRetrysOnDataBadState++;
                                    }
                                    else
                                    {
                                        // The error is wrapped and thrown to the enclosing catch,
                                        // which records it on the entity and returns.
                                        throw new Exception(LoadException.Message, LoadException);
                                    }
                                }
                            } while (true);

                            // The counter is reset so that the receipt reload gets its own full
                            // set of attempts.
                            iNumRetrysOnDataBadState = 0;
                            do
                            {
                                try
                                {
                                    entity.Receipt = Instance().OrderService.GetReceiptForOrder(entity.Order == null ? 0 : entity.Order.Id);
                                    entity.DataReloaded = true;
                                    TraceLogging.LogInfo("Data In Bad State - Reloaded Everything");
                                    break;
                                }
                                catch (Exception LoadException)
                                {
                                    if (iNumRetrysOnDataBadState < TimeDelay.DefaultNumberofRetries)
                                    {
                                        TraceLogging.LogInfo("Data In Bad State - Retry Load Receipt #" + iNumRetrysOnDataBadState + " Exception=" + LoadException.ToString());
                                        iNumRetrysOnDataBadState++;
                                    }
                                    else
                                    {
                                        throw new Exception(LoadException.Message, LoadException);
                                    }
                                }
                            } while (true);
                        }
                        catch (Exception ex)
                        {
                            TraceLogging.LogInfo("Failure Due To Failure To Reload Order  Exception=" + ex.ToString());
                            // In this path, RetriesPerformed holds the reload counter, not the
                            // number of save attempts.
                            entity.RetriesPerformed = iNumRetrysOnDataBadState;
                            entity.PostExceptionMessage = "Failure To Reload Exception=" + ex.ToString();
                            entity.BadStateError = true;
                            return entity;
                        }
                    }

                    // Declined saves are never retried. If a reload replaced the receipt, this
                    // puts the decline text back on the new one.
                    if (cardDeclined)
                    {
                        entity.Receipt.ProcessMessage = PostException.Message;
                        return entity;
                    }

                    if (iNumRetrysPerformed < TimeDelay.DefaultNumberofRetries)
                    {
                        // ProcessTimeDelay receives the retry number, which is 1, 2, 3 and so on.
                        TraceLogging.LogInfo("PerformLoadTest - Retry iNumRetrysPerformed=" + iNumRetrysPerformed.ToString() + " Exception=" + PostException.ToString());
                        iNumRetrysPerformed++;
                        TimeDelay.ProcessTimeDelay(iNumRetrysPerformed);
                    }
                    else
                    {
                        // Once automatic retries run out, the user is asked whether to try again,
                        // but only when allowUserRetry is set and the full lowercased exception
                        // text mentions a deadlock or a timeout. Answering Yes resets the count
                        // and starts a full new round of retries.
                        if (allowUserRetry &&
                            (PostException.ToString().ToLower().IndexOf("deadlock") > -1 || PostException.ToString().ToLower().IndexOf("timeout expired") > -1 || PostException.ToString().ToLower().IndexOf("transaction timeout") > -1) &&
                            MessageBox.Show("The Transaction could not finish saving to the database, would you like to try to saving again?", "Retry Saving", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            iNumRetrysPerformed = 0;
                            continue;
                        }

                        TraceLogging.LogInfo("Test Skipped Due To Exceed Retrys  Exception=" + PostException.ToString());
                        entity.RetriesPerformed = iNumRetrysPerformed;
                        entity.PostExceptionMessage = "Exceed Retrys Exception=" + PostException.ToString();
                        return entity;
                    }
                    
                    continue;
                }

                // Reached only when the save succeeded and no decline was reported.
                break;
            } while (true);

            entity.RetriesPerformed = iNumRetrysPerformed;
            entity.PostExceptionMessage = "";
            return entity;
        }

        /// <summary>
        /// Expects "file#reference". For example, "out.tif#DEED 12/34" searches book type DEED,
        /// book 12, page 34, and writes the pages to out.tif. "out.tif#12/34" uses the default book
        /// type from settings. Text with no slash, such as "out.tif#2020123", is searched as an
        /// instrument number. Returns the file path on success. Otherwise it returns the message
        /// and writes the same text to the file name plus ".txt".
        /// </summary>
        public static string GetImage(string value)
        {
            string file = "";
            try
            {
                // If there is no '#', reading args[1] throws. The catch then writes the error text
                // to file + ".txt".
                string[] args = value.Split('#');

                file = args[0].NullSafeTrim();
                value = args[1].NullSafeTrim();

                value = value.NullSafeTrim();
                SearchFilter searchFilter = new SearchFilter();

                string errorMessage = "";
                if (value.IndexOf("/") > -1)
                {
                    searchFilter.SearchType = SearchTypeEnum.BOOKPAGE;
                    string booktype = "";
                    if (value.IndexOf(" ") > -1)
                    {
                        // Only the first two space-separated parts are used: the book type and
                        // then the book/page pair.
                        booktype = value.Split(' ')[0].NullSafeTrim();
                        value = value.Split(' ')[1].NullSafeTrim();
                    }

                    if (booktype.IsEmpty())
                    {
                        List<Setting> settings = Main<Setting>.GetAll();
                        Setting.Retriever retriever = new Setting.Retriever(settings);

                        booktype = retriever.GetDefaultBookTypeCode();
                    }
                    // The book type code is matched ignoring case.
                    Book book = Main<Book>.GetAll().FirstOrDefault(t => t.Code.ToLower() == booktype.ToLower());
                    searchFilter.BookType = book.Id;
                    searchFilter.BookTypeDesc = book.Code;
                    searchFilter.Book = value.Split('/')[0].NullSafeTrim();
                    searchFilter.Page = value.Split('/')[1].NullSafeTrim();
                    errorMessage = "Document Image for BookType: " + booktype + " Book: " + searchFilter.Book + " Page: " + searchFilter.Page + " Not Found";
                }
                else
                {
                    searchFilter.SearchType = SearchTypeEnum.INSTRUMENT;
                    searchFilter.InstrumentNumber = value;
                    errorMessage = "Document Image for InstrumentNumber: " + searchFilter.InstrumentNumber + " Not Found";
                }
                // When several documents match, only the first result is used.
                List<SearchResult> results = Instance().SearchService.GetSearchResults(searchFilter);
                if (results != null && results.Count() > 0)
                {
                    Document doc = Instance().OrderService.GetDocumentById(results[0].DocumentId);
                    // Every page is requested at its original size for web use.
                    byte[][] imageToCombine = Instance().OrderService.GetDocumentImagePages(doc, ImagePageSize.OriginalSize, ImageRequestLocation.Web, 0, 0, "", null);
                    if (imageToCombine == null)
                    {
                        WriteText(errorMessage, file);
                        return errorMessage;
                    }
                    List<byte[]> pageBytes = new List<byte[]>();
                    foreach (byte[] page in imageToCombine)
                    {
                        pageBytes.Add(page);
                    }

                    // The single-page images are combined, in the order returned, into one
                    // multi-page TIFF.
                    byte[] multiPageTiff = Tiff.FromSinglePagesToMultiPage(pageBytes, 0);

                    string temp = System.IO.Path.GetTempFileName() + ".tif";
                    System.IO.File.WriteAllBytes(temp, multiPageTiff);
                    // File.Move fails if the target file already exists. That failure lands in the
                    // catch, which writes an error note instead.
                    System.IO.File.Move(temp, file);
                    return file;
                }
                else
                {
                    WriteText(errorMessage, file);
                    return errorMessage;
                }

            }
            catch (Exception ex)
            {
                // If the input failed before the file name was read, file is still empty and the
                // note is written to ".txt" in the current directory.
                WriteText("ERROR: " + ex.ToString(), file);
                return "ERROR: " + ex.ToString();
            }
        }

        static void WriteText(string text, string file)
        {
            // Any earlier note for the same file is removed before the new text is written.
            if (File.Exists(file + ".txt")) File.Delete(file + ".txt");
            File.WriteAllText(file + ".txt", text);
        }
        #endregion


        /// <summary>
        /// Static helpers that each load the shared fee tables before forwarding to FeeCalculation,
        /// so callers need not call InitFeeCalculationClass themselves.
        /// </summary>
        public static class DomainServiceCalls
        {
            public static void ChangeDocType(Order order, Document doc, long newDocTypeId)
            {
                InitFeeCalculationClass();
                long oldDocTypeId = 0;
                // The old type id is kept before the new one is written, so FeeCalculation
                // receives both the old and new ids.
                oldDocTypeId = doc.DocumentTypeId;
                doc.DocumentTypeId = newDocTypeId;
                FeeCalculation.DocumentTypeChanged(order, doc, oldDocTypeId, doc.DocumentTypeId);
            }
            public static void ChangeDocType(Order order, Document doc, DocumentType newDocType)
            {
                ChangeDocType(order, doc, newDocType.Id);
            }
            /// <summary>
            /// Used when the caller has already set the new DocumentTypeId and only the old id is
            /// left to report.
            /// </summary>
            public static void DocTypeChanged(Order order, Document doc, long oldDocTypeId)
            {
                InitFeeCalculationClass();
                FeeCalculation.DocumentTypeChanged(order, doc, oldDocTypeId, doc.DocumentTypeId);
            }
            public static void CheckDocumentFee(DocumentFee fee)
            {
                InitFeeCalculationClass();
                FeeCalculation.CheckDocumentFee(fee);
            }
            public static void PrePost(ReceiptPostParams entity)
            {
                InitFeeCalculationClass();
                FeeCalculation.PrePost(entity);
            }
            public static bool IsOverage(ReceiptPostParams entity)
            {
                InitFeeCalculationClass();
                return FeeCalculation.IsOverage(entity);
            }
            public static bool IsCheckRefund(ReceiptPostParams entity)
            {
                InitFeeCalculationClass();
                return FeeCalculation.IsCheckRefund(entity);
            }
            public static bool OverageAmountExceeded(ReceiptPostParams entity)
            {
                InitFeeCalculationClass();
                return FeeCalculation.OverageAmountExceeded(entity);
            }
            public static bool DoesOutofRangeShortageExist(ReceiptPostParams entity)
            {
                InitFeeCalculationClass();
                return FeeCalculation.DoesOutofRangeShortageExist(entity);
            }
            public static bool AreShortagesAllowed()
            {
                InitFeeCalculationClass();
                return FeeCalculation.AreShortagesAllowed();
            }
            public static bool AreMinShortagesAllowed()
            {
                InitFeeCalculationClass();
                return FeeCalculation.AreMinShortagesAllowed();
            }
            public static bool IsShortagePaymentMissing()
            {
                InitFeeCalculationClass();
                return FeeCalculation.IsShortagePaymentMissing();
            }
            public static bool IsCashRefundPaymentMissing()
            {
                InitFeeCalculationClass();
                return FeeCalculation.IsCashRefundPaymentMissing();
            }
            public static bool IsCheckRefundFeeMissing()
            {
                InitFeeCalculationClass();
                return FeeCalculation.IsCheckRefundFeeMissing();
            }

            public static bool IsCheckRefundWritingFeeMissing()
            {
                InitFeeCalculationClass();
                return FeeCalculation.IsCheckRefundWritingFeeMissing();
            }

            public static bool IsOverPaymentFeeMissing()
            {
                InitFeeCalculationClass();
                return FeeCalculation.IsOverPaymentFeeMissing();
            }
            public static bool IsCashRefundFeeMissing()
            {
                InitFeeCalculationClass();
                return FeeCalculation.IsCashRefundFeeMissing();
            }
            public static decimal MaxCashRefundFromCheck()
            {
                InitFeeCalculationClass();
                return FeeCalculation.MaxCashRefundFromCheck();
            }
            public static decimal MinAllowedShortage()
            {
                InitFeeCalculationClass();
                return FeeCalculation.MinAllowedShortage();
            }
            public static decimal MaxAllowedShortage()
            {
                InitFeeCalculationClass();
                return FeeCalculation.MaxAllowedShortage();
            }
            public static decimal MaxOverageAmount()
            {
                InitFeeCalculationClass();
                return FeeCalculation.MaxOverageAmount();
            }

            public static bool IsCashRefund(ReceiptPostParams entity, bool fullCheck)
            {
                InitFeeCalculationClass();
                return FeeCalculation.IsCashRefund(entity, fullCheck);
            }

            /// <summary>
            /// Fills the same static FeeCalculation fields as Main.InitFeeCalculationClass and
            /// follows the same rule: fetch only when null, empty or asked to reload.
            /// </summary>
            public static void InitFeeCalculationClass(bool reload = false)
            {
                if (FeeCalculation.Fees == null || FeeCalculation.Fees.Count == 0 || reload)
                {
                    FeeCalculation.Fees = Main.Instance().FeeService.GetAllFees();
                }
                if (FeeCalculation.DocTypeFees == null || FeeCalculation.DocTypeFees.Count == 0 || reload)
                {
                    FeeCalculation.DocTypeFees = Main<DocumentTypeFee>.GetAll();
                }
                if (FeeCalculation.PaymentTypes == null || FeeCalculation.PaymentTypes.Count == 0 || reload)
                {
                    FeeCalculation.PaymentTypes = Main<PaymentType>.GetAll();
                }
                if (FeeCalculation.Settings == null || FeeCalculation.Settings.Count == 0 || reload)
                {
                    FeeCalculation.Settings = Main<Setting>.GetAll();
                }

                if (FeeCalculation.Rates == null || FeeCalculation.Rates.Count == 0 || reload)
                {
                    FeeCalculation.Rates = Main<Rate>.GetAll();
                }

                if (FeeCalculation.Jurisdictions == null || FeeCalculation.Jurisdictions.Count == 0 || reload)
                {
                    FeeCalculation.Jurisdictions = Main<Jurisdiction>.GetAll();
                }

                if (FeeCalculation.JurisdictionRates == null || FeeCalculation.JurisdictionRates.Count == 0 || reload)
                {
                    FeeCalculation.JurisdictionRates = Main<JurisdictionRate>.GetAll();
                }
            }

            public static ERecordProcess GetERecordProcess()
            {
                // Each call builds a new process from freshly fetched settings, document types and
                // agents. The fee tables are not touched.
                return ERecordProcess.CreateNew(Main<Setting>.GetAll(), Main.Instance().DocTypeService.GetDocumentTypes(), Main.Instance().RightService.GetAllAgents());
            }
        }
    }
}
