/*
 * Has no properties, so MessageClient sends it as a GET of its name with no query.
 */
namespace Oblatix.CyveTor.Client.Tagging.Messaging
{
    public class GetRecentTagsRequest
    {
    }
}
