using System.Linq;
using MelviTec.AplicationCore.Contracts;
using MelviTec.Domain.Entities;
using MelviTec.Infrastructure.Exceptions;
using LiteDB;

namespace MelviTec.Services;

internal class LiteDbService : IPaymentStorageRepository
{
    /// <summary>
    /// With checkForSuccess a stored payment that failed counts as none.
    /// </summary>
    public Task<PosMessage> GetAsync(string correlationNumber, bool checkForSuccess)
    {
        var message = Get(correlationNumber);
        return Task.FromResult(checkForSuccess && message?.Result != true ? null : message);
    }

    public Task SaveAsync(PosMessage posMessage)
    {
        Save(posMessage);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns null when no record has the given voucher number.
    /// </summary>
    public static PosMessage Get(string correlationNumber)
    {
        // Each call opens and disposes the database file in the working directory.
        using var db = new LiteDatabase(@"MyData.db");
        var posMessages = db.GetCollection<PosMessage>("posMessages");
        var result = posMessages.Find(x => x.VoucherNumber == correlationNumber);
        return result.FirstOrDefault();
    }
    
    public static void Save(PosMessage msg)
    {
        try
        {
            using var db = new LiteDatabase(@"MyData.db");
            var posMessages = db.GetCollection<PosMessage>("posMessages");
            // A failed sale's record gives way to the retry for its voucher; the unique index makes
            // any other repeated voucher number fail the insert.
            posMessages.EnsureIndex(x => x.VoucherNumber, unique: true);
            posMessages.DeleteMany(x => x.VoucherNumber == msg.VoucherNumber && x.Result == false);
            posMessages.Insert(msg);
        }
        catch (LiteException liteException)
        {
            // LiteDB errors are rethrown as the hardware layer's own exception type.
            throw new HardwareAccessException("Database error", liteException);
        }
    }
}
