/*
 * Presentation model that takes no input and gives no output, built with the message bus and the
 * fixed-rate electric motor application controller. It keeps the bus in a field and exposes the
 * controller through a read-only property. Both run hooks finish at once, so starting or ending a
 * run does no work here.
 */
using System;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo
{
    public class ModeloApresentacaoConfiguracaoTipoAplicacaoEletricoTaxaFixa :
        PresentationModelBase<Void, Void>
    {

        #region Fields

        private readonly Bus bus;

        #endregion
        #region Constructors

        public ModeloApresentacaoConfiguracaoTipoAplicacaoEletricoTaxaFixa(Bus bus,
            NavigationController navigationController, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
        {
            this.bus = bus;

            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set once in the constructor and never replaced, so every reader sees the same controller
        /// instance.
        /// </summary>
        public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }
        #endregion


        #region Methods

        protected override Task OnRunFinishing()
        {
            return Task.CompletedTask;
        }

        protected override Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }
        #endregion
    }
}
