/*
 * Backs a settings screen that opens GPS antenna configuration screens for the fertiliser
 * application. It receives controller-type identities when it starts and keeps the one whose
 * application type is Fertil. Each button runs an async handler that pushes a sub-screen through
 * the navigation controller. Those sub-screens come from presenters built once in the constructor
 * and reused on every visit. The antenna-information button first fetches the device's spreader
 * application record from the bus. It applies the stored antenna type around the push.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.TelasConfiguracoes;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.AplicativosCapacidade.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DadosCapacidade;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSessoesDoDispositivo.Dados;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Maquina.Controladores.Mensagens.Fertil.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;

public class ModeloApresentacaoTelaSelecaoInstalacaoInstalacaoGpsFertil : PresentationModelBase<IdentidadeTipoControlador[], Void>
{
    private readonly Bus bus;
    private readonly NavigationController navigationController;
    private readonly SelecaoTipoSensorPosicao selecaoTipoSensorPosicao;
    /// <summary>
    /// Each presenter is created once from its factory and reused, so the same instance is pushed
    /// every time its button is pressed.
    /// </summary>
    private readonly PresenterBase<ModeloApresentacaoConfiguracoesGps, IdentidadeAplicativo, Void> apresentacaoConfiguracoesGps;
    private readonly PresenterBase<Apresentacao.ModeloApresentacao.GerenciarGps.ModeloApresentacaoConfiguracaoInformacoesGps, Void, Void> apresentacaoConfiguracaoInformacoesGps;
    private readonly PresenterBase<ModeloApresentacaoConfiguracaoDeslocamentoAntenaGps, IdentidadeTipoControlador, Void> apresentacaoConfiguracaoDeslocamentoAntenaGps;

    /// <summary>
    /// The three presenter factories are invoked here, once per screen instance.
    /// </summary>
    public ModeloApresentacaoTelaSelecaoInstalacaoInstalacaoGpsFertil(Bus bus, NavigationController navigationController, InformacaoHeader informacaoHeader, 
        SelecaoTipoSensorPosicao selecaoTipoSensorPosicao,
        Factory<PresenterBase<ModeloApresentacaoConfiguracoesGps, IdentidadeAplicativo, Void>> fabricaApresentacaoConfiguracoesGps,
        Factory<PresenterBase<Apresentacao.ModeloApresentacao.GerenciarGps.ModeloApresentacaoConfiguracaoInformacoesGps, Void, Void>> fabricaApresentacaoConfiguracaoInformacoesGps,
        Factory<PresenterBase<ModeloApresentacaoConfiguracaoDeslocamentoAntenaGps, IdentidadeTipoControlador, Void>> fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps )
    {
        this.InformacaoHeader = informacaoHeader;
        this.bus = bus;
        this.navigationController = navigationController;
        this.selecaoTipoSensorPosicao = selecaoTipoSensorPosicao; 
        this.BtnInformacaoAntena = new SynchronizedCommand(this.Voltar, SynchronizationBehavior.BlockAll, allowReentrance: true);
        this.ComandoVoltar = new SynchronizedCommand(Voltar, SynchronizationBehavior.BlockAll, allowReentrance: true);
        this.BtnDeslocamentoHorizontalAntena = new SynchronizedCommand(this.FuncaoBtnConfiguracaoDeslocamentoHorizontalAntena, SynchronizationBehavior.BlockAll, allowReentrance: true);
        this.BtnConfiguracaoAntena = new SynchronizedCommand(FuncaoBtnConfiguracaoAntena, SynchronizationBehavior.BlockAll, allowReentrance: true);
        this.BtnInformacaoAntena = new SynchronizedCommand(FuncaoBtnInformacaoAntena, SynchronizationBehavior.BlockAll, allowReentrance: true);

        this.apresentacaoConfiguracoesGps = fabricaApresentacaoConfiguracoesGps.Create();
        this.apresentacaoConfiguracaoDeslocamentoAntenaGps = fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps.Create();
        this.apresentacaoConfiguracaoInformacoesGps = fabricaApresentacaoConfiguracaoInformacoesGps.Create();
    }   

    public InformacaoHeader InformacaoHeader { get; }
    /// <summary>
    /// Set only by OnRunStarting and null when no Fertil entry was supplied; the horizontal offset
    /// handler checks it before navigating.
    /// </summary>
    private IdentidadeTipoControlador identidadesTiposControladorFertil;
    private ICommand btVoltar;
    private ICommand btbtnConfiguracaoAntena;
    private ICommand btBtnInformacaoAntena;
    private ICommand btnDeslocamentoAntena;
    /// <summary>
    /// Each setter compares with Equals and returns early on an equal value, so the change
    /// notification fires only when a different command object is assigned.
    /// </summary>
    public ICommand ComandoVoltar { get => this.btVoltar; set { if (Equals(this.btVoltar, value)) return; this.btVoltar = value; this.OnPropertyChanged(nameof(ComandoVoltar)); } }
    public ICommand BtnConfiguracaoAntena { get => this.btbtnConfiguracaoAntena; set { if (Equals(this.btbtnConfiguracaoAntena, value)) return; this.btbtnConfiguracaoAntena = value; this.OnPropertyChanged(nameof(BtnConfiguracaoAntena)); } }
    public ICommand BtnInformacaoAntena { get => this.btBtnInformacaoAntena; set { if (Equals(this.btBtnInformacaoAntena, value)) return; this.btBtnInformacaoAntena = value; this.OnPropertyChanged(nameof(BtnInformacaoAntena)); } }
    public ICommand BtnDeslocamentoHorizontalAntena { get => this.btnDeslocamentoAntena; set { if (Equals(this.btnDeslocamentoAntena, value)) return; this.btnDeslocamentoAntena = value; this.OnPropertyChanged(nameof(BtnDeslocamentoHorizontalAntena)); } }



    /// <summary>
    /// The input array must not be null, because FirstOrDefault throws on a null source; an empty
    /// array simply leaves the Fertil identity null.
    /// </summary>
    protected override Task OnRunStarting(IdentidadeTipoControlador[] input)
    {
        // Takes the first match only. For example, with inputs [Sprayer, Fertil, Fertil] the first
        // Fertil element is kept and the second is ignored.
        this.identidadesTiposControladorFertil = input.FirstOrDefault(x => x.IdentidadeTipoAplicacao == Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Fertil);
        return Task.CompletedTask;
    }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }
    /// <summary>
    /// Pops this screen off the navigation stack; ComandoVoltar is bound to it.
    /// </summary>
    private async Task Voltar()
    {
        await this.navigationController.PopAsync(this).WithSync();
    }

    private async Task FuncaoBtnConfiguracaoDeslocamentoHorizontalAntena()
    {
        // Without a Fertil controller type the button silently does nothing, since the offset
        // screen needs that identity as its input.
        if (this.identidadesTiposControladorFertil != null)
        {
            await this.navigationController.PushAsync<ModeloApresentacaoConfiguracaoDeslocamentoAntenaGps, IdentidadeTipoControlador>(this.apresentacaoConfiguracaoDeslocamentoAntenaGps, this.identidadesTiposControladorFertil).WithSync();
        }
    }

    /// <summary>
    /// Always opens the GPS settings screen with the Spreader application identity, whatever
    /// controller types were passed in.
    /// </summary>
    private async Task FuncaoBtnConfiguracaoAntena() => await this.navigationController.PushAsync<ModeloApresentacaoConfiguracoesGps, IdentidadeAplicativo>(this.apresentacaoConfiguracoesGps, FabricaIdentidadeAplicativo.Spreader).WithSync();

    /// <summary>
    /// Resolves to null on any failure, so callers only need a null check.
    /// </summary>
    private async Task<DispositivoAplicativo<ParametrosAplicativoSpreader>?> TaskObterDispositivoAplicativo()
    {
        var sessaoDispositivo = await this.bus
            .Send(new ObterSessaoDoDispositivo()).WithSync();

        // Continues only when the session query succeeded and its warnings equal the default
        // value. A session that arrives with warnings is treated like a failed query.
        if (sessaoDispositivo.TryGetValue(out var sessaoDoDispositivo, out var avisosSessaoDoDispositivo) &&
            avisosSessaoDoDispositivo == default)
        {
            // The device identity from the session is passed in both argument positions of
            // ObterOuInicializar.
            var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader
                .ObterOuInicializar(
                    this.bus,
                    sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                    sessaoDoDispositivo.Identidade.IdentidadeDispositivo
                ).NoSync();

            // On success the repository's warnings are discarded and only the record is returned.
            if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var avisosDispositivoAplicativo))
            {
                return dispositivoAplicativo;
            }
        }
        return null;

    }

    /// <summary>
    /// Does nothing when no application record is found or when no antenna type is stored.
    /// </summary>
    private async Task FuncaoBtnInformacaoAntena()
    {
        var dispAplicativo = await this.TaskObterDispositivoAplicativo().WithSync();
        if (dispAplicativo != null)
        {
            // TipoAntena is nullable, and .Value is only read below after this check.
            if (dispAplicativo.Parametros.TipoAntena != null)
            {
                // The stored antenna type is applied with the first flag set to true before the
                // information screen is pushed.
                await this.selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(dispAplicativo, dispAplicativo.Parametros.TipoAntena.Value, true,true).WithSync();
                await this.navigationController.PushAsync<Apresentacao.ModeloApresentacao.GerenciarGps.ModeloApresentacaoConfiguracaoInformacoesGps>(this.apresentacaoConfiguracaoInformacoesGps).WithSync();
                // The same call is repeated with the first flag set to false once the push call
                // has completed. The order matters: the true call must come before the push and
                // the false call after it.
                await this.selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(dispAplicativo, dispAplicativo.Parametros.TipoAntena.Value, false, true).WithSync();
            }


        }
    }
}
