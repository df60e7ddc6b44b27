// The item type of CollectionEditors.TypeListCollectionEditor (a list of users' public keys),
// missing from the parts. The editor only creates instances of it.
namespace DetectionTool2
{
    public class UserPublicKey
    {
    }
}
