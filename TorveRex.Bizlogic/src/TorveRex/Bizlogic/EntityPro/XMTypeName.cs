/*
 * The enum has explicit values 1 to 3 and no member for 0, so default(XMTypeName) matches none of
 * them.
 */
namespace TorveRex.Bizlogic.EntityPro
{
    public enum XMTypeName
    {
        
        房建市政 = 1,
        
        交通 = 2,
       
        水利 = 3
    }
}
