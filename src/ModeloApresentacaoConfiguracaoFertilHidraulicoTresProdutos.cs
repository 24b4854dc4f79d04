/*
 * Configures the fertilizer screen for a hydraulic three-product application controller. Beyond
 * the base model, it only keeps that controller model in a typed property and supplies its
 * configuration identity.
 */
using System.Threading;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil
{
    public class ModeloApresentacaoConfiguracaoFertilHidraulicoTresProdutos : ModeloApresentacaoConfiguracaoFertil
    {
        public ModeloApresentacaoConfiguracaoFertilHidraulicoTresProdutos(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizatonContext, NavigationController navigationController, ModeloAplicacaoControladorFertilMotorHidraulicoTresProdutos fetilHidraulicoTresProdutos)
            : base(bus, messageDialog, synchronizatonContext, navigationController, fetilHidraulicoTresProdutos)
        {
            // The same instance also goes to the base constructor; this typed copy lets callers
            // use the three-product members directly.
            ModeloAplicacaoControladorFertilMotorHidraulicoTresProdutos = fetilHidraulicoTresProdutos;
        }

        public ModeloAplicacaoControladorFertilMotorHidraulicoTresProdutos ModeloAplicacaoControladorFertilMotorHidraulicoTresProdutos { get; }

        /// <summary>
        /// A new identity is built on each read from the application identity and the fixed number
        /// 4, where the electric fixed-rate screen uses 5.
        /// </summary>
        protected override IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo => new(this.IdentidadeAplicativo,
            4);
    }
}
