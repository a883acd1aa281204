namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Nodo di tipo foglia che non dispone di figli
    /// </summary>
    internal class OpenBlockOmzNode : OpenBlockNode
    {
        //--------------- Costruttore e metodi della classe ---------------

        public OpenBlockOmzNode()
        {
        }
    }
}
