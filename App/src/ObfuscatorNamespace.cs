// App.dll's obfuscator put its helpers (string decoders) in the namespace uZaTDnqYihnCxxvalsf, which
// ReflectivePdfConverter.cs imports; none of those helpers is in the first commit and nothing here
// calls one, so only the namespace is declared, to let that using stand.
namespace uZaTDnqYihnCxxvalsf
{
}
