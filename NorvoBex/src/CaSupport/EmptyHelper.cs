/*
 * A class with no state or behaviour beyond an empty public constructor.
 */
namespace CaSupport
{
    class EmptyHelper
    {
        public EmptyHelper()
        {
        }
    }
}
