/*
 * Options screen for the fertilizer application: it hands the base class three session-driven
 * presenter factories, for the none, hydraulic and electric map variants in that order, and
 * exposes two commands. The back command pops this screen from the navigation stack. The
 * configuration command lazily builds a configuration selection presenter and pushes it with the
 * spreader application identity as its input.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.DependencyInversion;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;

using Mensagens = Solribex.Maquina.Mensagens;

public class ModeloApresentacaoOpcoesControladorFertil : AplicativoFertil<ModeloApresentacaoConfiguracaoFertilNenhum, ModeloApresentacaoConfiguracaoFertilHidraulico, ModeloApresentacaoSeletorFertilEletricoMapas>
{
    private readonly Factory<PresenterBase<ModeloApresentacaoSelecaoTelaConfiguracao, Mensagens.ModuloCapacidade.Aplicativos.Dados.IdentidadeAplicativo, Void>> fabricaApresentacaoSelecaoTelaConfiguracao;
    private PresenterBase<ModeloApresentacaoSelecaoTelaConfiguracao, Mensagens.ModuloCapacidade.Aplicativos.Dados.IdentidadeAplicativo, Void>? apresentacaoSelecaoTelaConfiguracao;
    /// <summary>
    /// fabrica0, fabrica1 and fabrica2 are passed to the base in the same order as the generic type
    /// arguments, so each factory must produce the presenter for the type in that position.
    /// </summary>
    public ModeloApresentacaoOpcoesControladorFertil(Bus bus, Presentation.View.MessageDialog messageDialog, NavigationController navigationController, SynchronizationContext synchronizatonContext, ComunicacaoPortaSerial comunicacaoPortaSerial, Factory<PresenterBase<ModeloApresentacaoConfiguracaoFertilNenhum, Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados.SessaoDoDispositivo, Void>> fabrica0, Factory<PresenterBase<ModeloApresentacaoConfiguracaoFertilHidraulico, Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados.SessaoDoDispositivo, Void>> fabrica1, Factory<PresenterBase<ModeloApresentacaoSeletorFertilEletricoMapas, Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados.SessaoDoDispositivo, Void>> fabrica2, Factory<PresenterBase<ModeloApresentacaoSelecaoTelaConfiguracao, Mensagens.ModuloCapacidade.Aplicativos.Dados.IdentidadeAplicativo, Void>> fabricaApresentacaoSelecaoTelaConfiguracao, ConfiguracaoTemporaria configuracaoTemporaria) : base(bus, messageDialog, navigationController, synchronizatonContext, comunicacaoPortaSerial, fabrica0, fabrica1, fabrica2, configuracaoTemporaria)
    {
        this.fabricaApresentacaoSelecaoTelaConfiguracao = fabricaApresentacaoSelecaoTelaConfiguracao;
        // Both commands are created once here; the property setters can replace them later,
        // raising PropertyChanged.
        ComandoVoltar = new SynchronizedCommand(TaskBtnVoltar, SynchronizationBehavior.QueueOnBusySkipIfQueuedLevel1);
        BtnConfiguracao = new SynchronizedCommand(TaskBtnConfiguracao, SynchronizationBehavior.QueueOnBusySkipIfQueuedLevel1);
    }

    public ICommand? ComandoVoltar{ get => field; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(nameof(ComandoVoltar));}}
    public ICommand? BtnConfiguracao{ get => field; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(nameof(BtnConfiguracao));}}

    /// <summary>
    /// Pops this presenter instance itself, returning to whichever screen pushed it.
    /// </summary>
    private async Task TaskBtnVoltar()
    {
        await NavigationController.PopAsync(this).WithSync();
    }
    private async Task TaskBtnConfiguracao()
    {
        // Created on first use and reused afterwards, so later pushes show the same presenter
        // instance.
        apresentacaoSelecaoTelaConfiguracao ??= fabricaApresentacaoSelecaoTelaConfiguracao.Create();
        // The input is always the Spreader application identity, whatever fertilizer variant is
        // active.
        await NavigationController.PushAsync(apresentacaoSelecaoTelaConfiguracao, Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos.FabricaIdentidadeAplicativo.Spreader).WithSync();
    }
}
