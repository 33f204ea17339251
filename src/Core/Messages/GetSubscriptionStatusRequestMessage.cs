/*
 * Declares an empty class with only a parameterless constructor and no behaviour.
 */
namespace TORVIMEX.Core.Messages
{
    class GetSubscriptionStatusRequestMessage
    {
        public GetSubscriptionStatusRequestMessage()
        {

        }
    }
}
