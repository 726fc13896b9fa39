/*
 * Fiscal document models stored as a short. Each Description attribute holds the label shown for
 * that model.
 */
using System.ComponentModel;

namespace ComandaApp.Domain.Enums;

public enum FiscalDocumentModels : short
{
    [Description("NF-e")]
    NFe = 0,

    [Description("NFC-e")]
    NFCe = 1,

    [Description("CF-e S@T")]
    CFeSAT = 2,

    [Description("MF-e S@T")]
    MFeSAT = 3
}
