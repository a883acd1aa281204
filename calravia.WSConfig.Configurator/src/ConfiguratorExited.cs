/*
 * Declares a public, parameterless, void-returning delegate type used as an exit notification.
 */
using calravia.WSConfig.Configurator.Managers;

namespace calravia.WSConfig.Configurator
{
    public delegate void ConfiguratorExited();
}
