using System;
using System.Windows.Forms;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.WSConfig.Common.StaticManagers;
using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using VisualHint.SmartPropertyGrid;

namespace calravia.WSConfig.Configurator.Nodes
{
    //************************************** OpenDomoSet **************************************

    /// <summary>
    /// Specializzazione di WSPropertyGrid utilizzata per per visualizzare ed editare gli identificarivi Univoci 
    /// </summary>
    internal class UnivocalIdentifierPropertyGrid : WSPropertyGrid
    {
        /// <summary>
        /// Campo utilizzato nel metodo SetData() per memorizzare il dato in ingresso
        /// </summary>
        private KeyObjectsNode value;

        //--------------- Costruttori e metodi della classe ---------------

        /// <summary>
        /// Utilizzato per le eccezioni e viene passato anche ai metodi nella callstack
        /// </summary>
        internal UnivocalIdentifierPropertyGrid(string nodeName, ImageList imageList) : base(nodeName, imageList)
        {
        }

        /// <summary>
        /// Metodo per la gestireel dato in ingresso
        /// </summary>
        public override void SetData(object data)
        {
            try
            {
                // `as` yields null for any other type instead of throwing, so this catch does not
                // see a wrong type. Draw then fails on value.GatewayIdentifier and reports
                // unableToDrawView.
                value = data as KeyObjectsNode;
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[UnivocalIdentifierPropertyGrid][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        /// <summary>
        /// Riscrivere in sottoclassi il metodo di disegno per arricchire le informazioni della grigla delle propietà con 
        /// le informazioni proprie del nodo corrente:
        /// RootEnum è l'oggetto sul quale attacca le categorie
        /// Id è l'identificativo univoco del PropertyEnum per poterlo aggiungere al controllo.
        /// </summary>
        /// <param name="nodeLabel"></param>
        public override void Draw(string nodeLabel)
        {
            try
            {
                // The base draw runs first, and the root category is appended on top of it.
                base.Draw(nodeLabel);

                // START Setting RootEnum
                RootEnum = AppendRootCategory(-1, nodeLabel);
                RootEnum.Property.Comment = string.Empty;
                RootEnum.Property.ImageIndex = (int)eImages.root;

                // START Setting Id
                Id = 1;

                // Id 1 ties this property to case 1 in OnPropertyChanged. Both places must change
                // together.
                PropertyEnumerator propEnum = AppendManagedProperty(RootEnum, Id, 
                    Lang.prpGrid_univocalIdentifier_gatewayId_title, typeof(string),
                    value.GatewayIdentifier,
                    Lang.prpGrid_univocalIdentifier_gatewayId_comment);
                // Tagged OK rather than Node, so an edit here does not set refetch and never
                // redraws the node.
                propEnum.Property.Tag = PropertyStatusTags.OK;
               
                // The masked edit limits input to the five-position mask. The numeric range is
                // enforced by the validator below.
                propEnum.Property.Feel = GetRegisteredFeel("maskededit");
                propEnum.Property.Value.Look = new PropertyMaskedEditLook("99999", ' ');
                // Single-bound form: the trimmed text is parsed as an int and must lie within 0 to
                // 10000.
                propEnum.Property.Value.Validator = new BTPropertyValidatorAddress(propEnum, 0, 10000);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[UnivocalIdentifierPropertyGrid][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }

        /// <summary>
        /// Scatenato al cambiamento di valore di una property; diverso a seconda del control.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(e);

                int propId = e.PropertyEnum.Property.Id;
                var changedValue = e.PropertyEnum.Property.Value.GetValue() as string;
                bool modified = false, refetch = false;

                // Comparing with PreviousValue keeps one edit from being applied to the project
                // twice.
                if (changedValue != PreviousValue) // faccio il check per evitare di valorizzare due volte la modifica
                {
                    if ((PropertyStatusTags) e.PropertyEnum.Property.Tag == PropertyStatusTags.Node)
                        refetch = true;

                    switch (propId)
                    {
                        case 1:
                            // The edit is written to the project's KeyObjects, not to the field
                            // set in SetData. Parsing normalises the text, for example "00042" is
                            // stored as "42". Non-numeric or empty text throws, leaving the
                            // project unchanged, and the error is reported below.
                            AppHelper.GetProject().KeyObjects.GatewayIdentifier = int.Parse(changedValue).ToString();
                            modified = true;
                            break;
                    }
                }

                if (modified)
                {
                    PreviousValue = changedValue;
                    AppHelper.TreeManager.SelectedNode.ChangedPropertyId = propId;
                    AppHelper.GetProject().ReportModifications();

                    // A redraw needs both a Node-tagged property and focus inside the grid.
                    // Property 1, as tagged in Draw, never meets the first condition.
                    if (refetch && GridContainsFocus)
                        AppHelper.TreeManager.SelectedNode.DrawNode();
                }
            }
            catch (Exception)
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[UnivocalIdentifierPropertyGrid][OnPropertyChanged]");
            }
        }

        /// <summary>
        /// Funzione invocabile da nodo tramite funzione Crosscheck()
        /// Viene riscritta sul nodo in quanto ogni nodo dispone di delle property che nelle proprie proprietà contiene informazioni ulteriori rispetto a quelle fornite da PropertyEnumerator.
        /// </summary>
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
        {
            // No checks are made here, and the result is always true. Only the status is reset:
            // all flags in Full mode, otherwise just the dependent ones.
            nodeStatus = CurrentNodeStatus;

            if (validityCheckMode == ValidityCheckModes.Full)
                nodeStatus.ResetAll();
            else
                nodeStatus.ResetDependent();
            return true;
        }
    }
}
