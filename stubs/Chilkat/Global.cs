// Stand-in for the Chilkat .NET component's Global class, for this project's runs and tests.
namespace Chilkat
{
    public class Global
    {
        public string LastErrorText { get; private set; } = string.Empty;

        // The real method checks a purchased licence code. No code exists for the stand-in,
        // so every code is refused.
        public bool UnlockBundle(string code)
        {
            LastErrorText = "This is a stand-in for the Chilkat component: it accepts no unlock code.";
            return false;
        }
    }
}
