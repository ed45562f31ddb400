/*
 * Declares the billing contract: purchase, subscribe and subscription checks return Task<bool>,
 * consume and acknowledge return plain Tasks, and two read-only properties expose state.
 */
using System.Threading.Tasks;

namespace TrainMemory.Core.Services.Billing
{
    public interface IBillingService
    {
        Task TryConsumeAll();
        Task TryAcknowledgeAll();
        Task<bool> PurchaseAsync(string productId, string appId);
        Task<bool> SubscribeAsync(string productId, string appId);
        Task<bool> IsSubscriptionActive(string productId, string appId);

        string BillingResult { get; }
        bool IsBusy { get; }
    }
}
