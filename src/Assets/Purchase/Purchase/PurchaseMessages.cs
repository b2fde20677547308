namespace Tornevio.Purchase
{
    /// <summary>
    /// Raised by PurchaseManager when a purchase or a restore starts; Product is empty for a
    /// restore.
    /// </summary>
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Default)]
    public class PurchaseWasStarted : GEvents.ActionEvent<PurchaseWasStarted>
    {
        /// <summary>
        /// In-game product code.
        /// </summary>
        public string Product { get; private set; }

        public PurchaseWasStarted(string product)
        {
            Product = product; 
        }
    }

    /// <summary>
    /// Product is empty after a restore and for failed unknown platform codes. Success false comes
    /// only from ProcessError.
    /// </summary>
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Default)]
    public class PurchaseWasFinished : GEvents.ActionEvent<PurchaseWasFinished>
    {
        /// <summary>
        /// Did purchase success.
        /// </summary>
        public bool Success { get; private set; }

        /// <summary>
        /// In-game product code. Still: for simplefied restore transaction flow there could be few restored products,
        /// so get them all: PurchaseManager.Instance.RestoreTransactions.
        /// </summary>
        public string Product { get; private set; }

        public PurchaseWasFinished(bool success, string product)
        {
            this.Success = success;
            this.Product = product;
        }

    }
}
