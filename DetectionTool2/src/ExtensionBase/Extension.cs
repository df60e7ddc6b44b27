/*
 * Base class whose virtual Run does nothing until a subclass overrides it.
 */
namespace ExtensionBase
{
    class Extension
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Run()
        {

        }
    }
}
