namespace Obrotro.StoreFront.SubscriptionsStore
{
    // The ids the subscription cmdlets pass to SDKCmdletBase.LogException(ex, eventId, categoryId),
    // in that order: the subscriptions event, under the subscriptions store category.
    internal enum LogCategory : short
    {
        Exception = CmdletConstants.SubscriptionStore
    }

    internal enum LogMessageId : short
    {
        AddFarm = CmdletConstants.StoreFrontCategory
    }
}
