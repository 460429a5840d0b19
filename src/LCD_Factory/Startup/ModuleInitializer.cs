/*
 * Provides an empty static Initialize method, which its attribute keeps from being inlined.
 */
namespace LCD_Factory.Startup
{
    using System.Runtime.CompilerServices;

    internal class ModuleInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }
    }
}
