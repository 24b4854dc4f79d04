/*
 * Builds the list of presentation-model and startup types for the Fertil application and passes it
 * to the ImmutableContainerBuilder base when an instance is constructed. One static iterator
 * yields a ContainerRegistration per type, grouped into hydraulic and positional regions followed
 * by shared screens, and the constructor hands that sequence straight to the base constructor. The
 * class keeps no state of its own, so what it contributes is exactly the sequence GetRegistrations
 * returns.
 */
using System.Collections.Generic;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Instalacao.Instalacao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Manutencao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.DependencyInversion
{
    /// <summary>
    /// Sealed, so this set of registrations cannot be altered by subclassing; a different set of
    /// screens needs its own builder class.
    /// </summary>
    public sealed class ControladorModeloApresentacaoAplicativoFertilRegistration
        : ImmutableContainerBuilder
    {
        /// <summary>
        /// The base constructor receives the sequence before this constructor body runs, which is
        /// why the body is empty and why the source of registrations must be static, because a
        /// base-constructor argument cannot reach instance members.
        /// </summary>
        public ControladorModeloApresentacaoAplicativoFertilRegistration()
            : base(GetRegistrations())
        {
        }

        /// <summary>
        /// Written as an iterator, so no CreateTransient call runs until the sequence is
        /// enumerated; each fresh enumeration runs the method again from the top, creates new
        /// ContainerRegistration objects and yields them in the order written here.
        /// </summary>
        private static IEnumerable<ContainerRegistration> GetRegistrations()
        {
            // The options model is yielded first, outside both regions, so it is registered
            // whichever group of screens the other entries belong to.
            yield return CreateTransient<ModeloApresentacaoOpcoesControladorFertil>();

            #region "Hidráulico"

            // Hydraulic screen models; a presentation model type that is not yielded anywhere in
            // this method gets no registration from this builder.
            yield return CreateTransient<ModeloApresentacaoHidraulico>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoFertilHidraulico>();
            yield return CreateTransient<ModeloApresentacaoTabelaDeDosesHidraulico>();
            yield return CreateTransient<ModeloApresentacaoTesteCalibracaoHidraulico>();
            yield return CreateTransient<ModeloApresentacaoTesteRPMMaximoHidraulico>();
            yield return CreateTransient<ModeloApresentacaoTesteVolumeHidraulico>();
            yield return CreateTransient<ModeloApresentacaoVelocidadeSimuladaHidraulico>();
            yield return CreateTransient<ModeloApresentacaoRelatorioHidraulico>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoDoseTeoricaHidraulico>();
            yield return CreateTransient<ModeloApresentacaoInformacoesGpsHidraulico>();            
            yield return CreateTransient<ModeloApresentacaoNavegacaoHidraulico>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoDoReservatorioHidraulico>();
            yield return CreateTransient<ModeloApresentacaoListaDeAlarmesHidraulico>();
            yield return CreateTransient<ModeloApresentacaoOperacaoFertilHidraulico>();
            yield return CreateTransient<ModeloApresentacaoQuantidadeDeProdutoHidraulico>();            
            yield return CreateTransient<ModeloApresentacaoConfiguracaoDoAplicativoHidraulico>();
            yield return CreateTransient<ModeloApresentacaoInformacaoDoSistemaHidraulico>();
            yield return CreateTransient<ModeloApresentacaoStatusHidraulico>();

            #endregion

            #region "Posicional"

            // This region holds types named Posicional, Eletrico and one Hidraulico work map;
            // region markers only group lines for reading and have no effect on what is yielded.
            yield return CreateTransient<ModeloApresentacaoConfiguracaoFertilPosicional>();
            yield return CreateTransient<ModeloApresentacaoTesteCalibracaoEletrico>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoDoAplicativoEletrico>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoDoseTeoricaEletrico>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoInformacaoDoSistemaEletrico>();
            yield return CreateTransient<ModeloApresentacaoTesteRPMMaximoEletrico>();
            yield return CreateTransient<ModeloApresentacaoTabelaDeDosesEletrico>();
            yield return CreateTransient<ModeloApresentacaoEletrico>();
            yield return CreateTransient<ModeloApresentacaoMapaTrabalhoHidraulico>();
            yield return CreateTransient<ModeloApresentacaoNavegacaoEletrico>();
            yield return CreateTransient<ModeloApresentacaoSeletorFertilPosicionalMapas>();
            yield return CreateTransient<ModeloApresentacaoOperacaoEletrico>();
            yield return CreateTransient<ModeloApresentacaoQuantidadeDeProdutoEletrico>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoDoReservatorio>();
            yield return CreateTransient<ModeloApresentacaoMapaTrabalhoEletrico>();
            yield return CreateTransient<ModeloApresentacaoRelatorioEletrico>();
            yield return CreateTransient<ModeloApresentacaoConfiguracoesGpsEletrico>();
            yield return CreateTransient<ModeloApresentacaoInformacoesGpsEletrico>();
            yield return CreateTransient<ModeloApresentacaoDoseTaxaVariadaEletrico>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoTipoAplicacaoEletrico>();
            yield return CreateTransient<ModeloApresentacaoStatusEletrico>();
            yield return CreateTransient<ModeloApresentacaoListaDeAlarmes>();

            #endregion

            // Configuration model named Nenhum, kept outside both regions together with the shared
            // screens that follow.
            yield return CreateTransient<ModeloApresentacaoConfiguracaoFertilNenhum>();

            yield return CreateTransient<ModeloApresentacaoTelaInicialFertil>();

            // Selection screens covering installation, operation, calibration, GPS, report and
            // maintenance choices, registered the same way as the screen models above.
            yield return CreateTransient<ModeloApresentacaoTelaSelecaoInstalacaoFertil>();
            yield return CreateTransient<ModeloApresentacaoTelaSelecaoInstalacaoOperacaoFertil>();
            yield return CreateTransient<ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil>();
            yield return CreateTransient<ModeloApresentacaoTelaSelecaoInstalacaoInstalacaoFertil>();
            yield return CreateTransient<ModeloApresentacaoTelaSelecaoInstalacaoInstalacaoGpsFertil>();
            yield return CreateTransient<ModeloApresentacaoTelaSelecaoInstalacaoRelatorioFertil>();
            yield return CreateTransient<ModeloApresentacaoTelaSelecaoInstalacaoManutencaoFertil>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoDoAplicativo>();
            yield return CreateTransient<ModeloApresentacaoConfiguracaoMotor>();
                       
            // The startup type is the only entry that chains WithAbstractions onto its
            // registration; every presentation model above is yielded as the plain CreateTransient
            // result.
            yield return CreateTransient<AplicativoFertilStartup>().WithAbstractions();
        }
    }
}
