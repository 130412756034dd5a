using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Dalvaza.Domain.MainModule.Entities;
using Dalvaza.Domain.MainModule.Entities.Business;
using Dalvaza.Domain.MainModule.Entities.Business.Aggregates.Payment;
using Dalvaza.ServiceAgents;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.TimeDelay;
using TaxDeedLink;
using Xunit;

public class TaxDeedLinkTests
{
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

    // Starts TaxDeedLink.exe as the client does, with one "<file>#<lookup>" argument, and returns <file>.
    static string Run(string lookup)
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tif");
        bool mono = Type.GetType("Mono.Runtime") != null;
        string exe = Path.Combine(Bin, "TaxDeedLink.exe"), arg = "\"" + file + "#" + lookup + "\"";
        Process.Start(new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\" " + arg : arg) { UseShellExecute = false }).WaitForExit();
        return file;
    }

    static void Record(string folder, int pages)
    {
        string dir = Path.Combine(Bin, "Records", folder);
        Directory.CreateDirectory(dir);
        for (int i = 0; i < pages; i++)
            using (Bitmap b = new Bitmap(20 + i, 20)) b.Save(Path.Combine(dir, "page" + i + ".tif"), ImageFormat.Tiff);
    }

    [Theory]
    [InlineData("2019 123", "2019 123")]
    [InlineData("OR/12/34", "12/34")]
    [InlineData("DR/5/6", "DR 5/6")]
    public void ExportsTheRecordedPagesAsOneTiff(string folder, string lookup)
    {
        Record(folder, 2);
        string file = Run(lookup);
        Assert.Equal(2, Tiff.ToSinglePages(File.ReadAllBytes(file)).Count);
        Assert.False(File.Exists(file + ".txt"));
    }

    [Fact]
    public void LookupFindingNothingWritesTheMessageAndNoTiff()
    {
        string file = Run("1999 404");
        Assert.False(File.Exists(file));
        Assert.Equal("Document Image for InstrumentNumber: 1999 404 Not Found", File.ReadAllText(file + ".txt"));
    }

    static ReceiptPostParams Entity(decimal fees, decimal paid)
    {
        Order order = new Order();
        order.Documents.Add(new Document());
        order.Documents[0].DocumentFees.Add(new DocumentFee { Quantity = 1, UnitAmount = fees });
        ReceiptPostParams entity = new ReceiptPostParams { Receipt = new Receipt() };
        entity.Orders.Add(order);
        entity.Receipt.ReceiptPayments.Add(new ReceiptPayment { PaymentAmount = paid });
        return entity;
    }

    [Theory]
    [InlineData(100, 125, true, false)]
    [InlineData(100, 115, false, false)]
    [InlineData(100, 95, false, false)]
    [InlineData(100, 85, false, true)]
    public void OverageAndShortageChecksFollowTheSettings(decimal fees, decimal paid, bool overageExceeded, bool shortageOutOfRange)
    {
        FeeCalculation.Settings = new List<Setting> { new Setting { SettingKey = "MaxOverageAmount", SettingValue = "20" }, new Setting { SettingKey = "MaxAllowedShortage", SettingValue = "10" } };
        Assert.Equal(overageExceeded, Main.DomainServiceCalls.OverageAmountExceeded(Entity(fees, paid)));
        Assert.Equal(shortageOutOfRange, Main.DomainServiceCalls.DoesOutofRangeShortageExist(Entity(fees, paid)));
    }

    class FailingSaves : RecordsFolderService
    {
        public int Failures, Calls;
        public override ReceiptPostParams SaveOrderReceipt(ReceiptPostParams entity)
        {
            if (++Calls <= Failures) throw new Exception("transaction timeout");
            return base.SaveOrderReceipt(entity);
        }
    }

    [Theory]
    [InlineData(2, "")]
    [InlineData(99, "Exceed Retrys")]
    public void PostRetriesFailedSavesUpToTheLimit(int failures, string message)
    {
        FailingSaves service = new FailingSaves { Failures = failures };
        ProxyLocator.Current = service;
        ReceiptPostParams entity = Main.PostandRetryAsNeeded(Entity(10, 10));
        Assert.Equal(Math.Min(failures, TimeDelay.DefaultNumberofRetries) + 1, service.Calls);
        Assert.StartsWith(message, entity.PostExceptionMessage);
    }

    [Fact]
    public void DeclinedCardIsNotRetried()
    {
        FailingSaves service = new FailingSaves();
        ProxyLocator.Current = service;
        ReceiptPostParams entity = Entity(10, 10);
        entity.Receipt.ReceiptPayments[0].CreditInfo = new CreditCardInformation { CardNumber = "4111111111111111" };
        entity = Main.PostandRetryAsNeeded(entity);
        Assert.Equal(1, service.Calls);
        Assert.Equal("Declined", entity.Receipt.ProcessMessage);
    }
}
