/*
 * Exposes the workspace's CredenzialiAbilitate flag to the views layer.
 */
namespace com.albedex.velmevex.Views
{
    public class Credenziali
    {
        /// <summary>
        /// Evaluated on each get; nothing is cached here.
        /// </summary>
        public bool CredenzialiAbilitate => com.albedex.velmevex.Core.APPWorkSpace.CredenzialiAbilitate;
    }
}
