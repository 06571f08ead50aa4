namespace ElneRex.Properties
{
    public sealed partial class Settings
    {
        private global::Core.ApiGate apiGate;

        /// <summary>
        /// The shared sign-in gate, built once from these settings with the same arguments
        /// LauncherServiceLocator gives its own gate.
        /// </summary>
        public global::Core.ApiGate ApiGate
        {
            get { return apiGate ?? (apiGate = new global::Core.ApiGate(Name, Region, 0, string.Empty, string.Empty, "1_6_1_0", 0, "ElneRex", DefaultVesion, null)); }
        }
    }
}
