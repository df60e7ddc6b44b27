// Stands in for MetadataResolution.MetadataHandleResolver, which is not in the first commit. Its
// callers pass a metadata token of the shipped assembly (e.g. 33554828) that the missing resolver
// would turn into a type. Tokens of the shipped build do not name the same types in this build,
// and no type is guessed in their place: every call returns the empty handle, for which
// Type.GetTypeFromHandle gives null.
using System;

namespace MetadataResolution
{
    public static class MetadataHandleResolver
    {
        public static RuntimeTypeHandle GetTypeHandle(int token)
        {
            return default(RuntimeTypeHandle);
        }
    }
}
