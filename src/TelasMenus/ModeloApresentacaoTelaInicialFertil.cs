/*
 * Backs the fertilizer home screen: it shows the current job, operator, vehicle, application type,
 * device serial number and a version string, and routes its buttons to other screens. When the
 * presenter starts, it reads the active device session over the bus, keeping the session identity
 * and job id. It then fills the display names one after another, but does not wait for them to
 * finish. The session identity gates almost every later lookup and the navigation button. The job
 * id and controller-type array link the job-selection, report and configuration flows.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Solribex.Dominio.Mensagens.ModuloOperacao;

using Solribex.Framework.Aplicacao.Messaging;

using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloFertilizacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Versionamento;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasMenus;

public class ModeloApresentacaoTelaInicialFertil : PresentationModelBase<Void, Void>
{
    /// <summary>
    /// Message bus used for every query and command here; each reply is read with TryGetValue plus
    /// a warnings value, and only the Nenhum warning counts as success.
    /// </summary>
    private readonly Bus bus;

    private readonly NavigationController navigationController;

    private readonly SynchronizationContext synchronizationContext;

    private readonly Factory<PresenterBase<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho, IdentidadeTrabalho>> fabricaTelaGerenciarTrabalho;

    private readonly Factory<PresenterBase<ModeloApresentacaoOpcoesControladorFertil, Void, Void>> fabricaOpcoesControladorFertil;

    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoAplicativoFertilizacao, Void, Void>> fabricaApresentacaoConfiguracaoAplicativo;

    private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuConfiguracao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoMenuConfiguracao;

    private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuRelatorio, IdentidadeTrabalho, Void>> fabricaApresentacaoRelatorio;

    /// <summary>
    /// Set only by InicializarVariavels when the session query succeeds with no warnings; while
    /// null, the operator, application and job-name lookups and the navigation button do nothing.
    /// </summary>
    private IdentidadeSessaoDoDispositivo? identidadeSessaoDoDispositivo;

    /// <summary>
    /// Filled by ObterNomeDoAplicativo with one controller type for the two recognised application
    /// configurations, or null for any other; BtnMenuConfiguracao opens its screen only when this
    /// is non-null.
    /// </summary>
    private IdentidadeTipoControlador[]? identidadesTiposControlador;

    /// <summary>
    /// Current job id, first taken from the session command and later replaced by whatever the
    /// job-management screen returns.
    /// </summary>
    private IdentidadeTrabalho? idTrabalho;

    private ICommand btnVoltar;

    private ICommand btnNavegacao;

    private ICommand btnGerenciar;

    private ICommand btnMenuConfiguracao;

    private ICommand btnMenuRelatorio;

    private ICommand comandoSelecionarTrabalho;

    private string nomeDoTrabalho;

    private string nomeOperador;

    private string nomeVeiculo;

    private string nomeDoAplicativo;

    private bool isAplicativoEnabled;

    /// <summary>
    /// Starts empty and stays empty until the asynchronous serial-number lookup started in the
    /// constructor succeeds.
    /// </summary>
    private string numeroSerieDispositivo = string.Empty;

    private string versionInfo = string.Empty;

    public ModeloApresentacaoTelaInicialFertil(
        Bus bus,
        NavigationController navigationController,
        SynchronizationContext synchronizationContext,
        Factory<PresenterBase<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho, IdentidadeTrabalho>> fabricaTelaGerenciarTrabalho,
        Factory<PresenterBase<ModeloApresentacaoOpcoesControladorFertil, Void, Void>> fabricaOpcoesControladorFertil,
        Factory<PresenterBase<ModeloApresentacaoConfiguracaoAplicativoFertilizacao, Void, Void>> fabricaApresentacaoConfiguracaoAplicativo,
        Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuConfiguracao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoMenuConfiguracao,
        Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuRelatorio, IdentidadeTrabalho, Void>> fabricaApresentacaoRelatorio)
    {
        this.bus = bus;
        this.navigationController = navigationController;
        this.synchronizationContext = synchronizationContext;
        this.fabricaTelaGerenciarTrabalho = fabricaTelaGerenciarTrabalho;
        this.fabricaOpcoesControladorFertil = fabricaOpcoesControladorFertil;
        this.fabricaApresentacaoConfiguracaoAplicativo = fabricaApresentacaoConfiguracaoAplicativo;
        this.fabricaApresentacaoTelaSelecaoMenuConfiguracao = fabricaApresentacaoTelaSelecaoMenuConfiguracao;
        this.fabricaApresentacaoRelatorio = fabricaApresentacaoRelatorio;

        // Commands are created before the lookups below, so the view can bind to them at once.
        BtnVoltar = new SynchronizedCommand(TaskBtnVoltar);
        BtnNavegacao = new SynchronizedCommand(TaskBtnNavegacao);
        BtnGerenciar = new SynchronizedCommand(TaskBtnGerenciar);
        BtnMenuRelatorio = new SynchronizedCommand(TaskBtnRelatorio);
        BtnMenuConfiguracao = new SynchronizedCommand(TaskBtnMenuConfiguracao);
        ComandoSelecionarTrabalho = new SynchronizedCommand(TaskComandoSelecionarTrabalho);

        // Not awaited: it is async void, so construction finishes before the serial number
        // arrives, and the property setter raises the change notification later.
        GetNumeroDeSeriaDispositivo();
        GetInformacaoVersao();
    }

    public ICommand BtnVoltar
    {
        get => btnVoltar;
        set
        {
            // Every setter in this class returns early when the value is unchanged, so bindings
            // only get a PropertyChanged event for a real change; the string setters compare
            // ordinally.
            if (Equals(btnVoltar, value)) return;
            btnVoltar = value;
            OnPropertyChanged(nameof(BtnVoltar));
        }
    }

    public ICommand BtnNavegacao
    {
        get => btnNavegacao;
        set
        {
            if (Equals(btnNavegacao, value)) return;
            btnNavegacao = value;
            OnPropertyChanged(nameof(BtnNavegacao));
        }
    }

    public ICommand BtnGerenciar
    {
        get => btnGerenciar;
        set
        {
            if (Equals(btnGerenciar, value)) return;
            btnGerenciar = value;
            OnPropertyChanged(nameof(BtnGerenciar));
        }
    }

    public ICommand BtnMenuConfiguracao
    {
        get => btnMenuConfiguracao;
        set
        {
            if (Equals(btnMenuConfiguracao, value)) return;
            btnMenuConfiguracao = value;
            OnPropertyChanged(nameof(BtnMenuConfiguracao));
        }
    }

    public ICommand BtnMenuRelatorio
    {
        get => btnMenuRelatorio;
        set
        {
            if (Equals(btnMenuRelatorio, value)) return;
            btnMenuRelatorio = value;
            OnPropertyChanged(nameof(BtnMenuRelatorio));
        }
    }

    public ICommand ComandoSelecionarTrabalho
    {
        get => comandoSelecionarTrabalho;
        set
        {
            if (Equals(comandoSelecionarTrabalho, value)) return;
            comandoSelecionarTrabalho = value;
            OnPropertyChanged(nameof(ComandoSelecionarTrabalho));
        }
    }

    public string NomeDoTrabalho
    {
        get => nomeDoTrabalho;
        set
        {
            if (string.Equals(nomeDoTrabalho, value, StringComparison.Ordinal)) return;
            nomeDoTrabalho = value;
            OnPropertyChanged(nameof(NomeDoTrabalho));
        }
    }

    public string NomeOperador
    {
        get => nomeOperador;
        set
        {
            if (string.Equals(nomeOperador, value, StringComparison.Ordinal)) return;
            nomeOperador = value;
            OnPropertyChanged(nameof(NomeOperador));
        }
    }

    public string NomeVeiculo
    {
        get => nomeVeiculo;
        set
        {
            if (string.Equals(nomeVeiculo, value, StringComparison.Ordinal)) return;
            nomeVeiculo = value;
            OnPropertyChanged(nameof(NomeVeiculo));
        }
    }

    public string NomeDoAplicativo
    {
        get => nomeDoAplicativo;
        set
        {
            if (string.Equals(nomeDoAplicativo, value, StringComparison.Ordinal)) return;
            nomeDoAplicativo = value;
            OnPropertyChanged(nameof(NomeDoAplicativo));
        }
    }

    public bool IsAplicativoEnabled
    {
        get => isAplicativoEnabled;
        set
        {
            if (isAplicativoEnabled == value) return;
            isAplicativoEnabled = value;
            OnPropertyChanged(nameof(IsAplicativoEnabled));
        }
    }

    public string NumeroSerieDispositivo
    {
        get => numeroSerieDispositivo;
        // Private setter: only the serial-number lookup in this class writes it.
        private set
        {
            if (string.Equals(numeroSerieDispositivo, value, StringComparison.Ordinal)) return;
            numeroSerieDispositivo = value;
            OnPropertyChanged(nameof(NumeroSerieDispositivo));
        }
    }

    public string VersionInfo
    {
        get => versionInfo;
        // Private setter: written once, by GetInformacaoVersao during construction.
        private set
        {
            if (string.Equals(versionInfo, value, StringComparison.Ordinal)) return;
            versionInfo = value;
            OnPropertyChanged(nameof(VersionInfo));
        }
    }

    /// <summary>
    /// Uses the parameterless session query to find the current session. On failure, or on any
    /// warning, the identity and job id keep their previous values, which at first are null.
    /// ObterStrings is async void, so this method returns before the names are loaded.
    /// </summary>
    public async Task InicializarVariavels()
    {
        var consulta = await bus.Send(new ObterSessaoDoDispositivo());

        if (consulta.TryGetValue(out var sessaoDoDispositivo, out var avisosSessaoDoDispositivo)
            && avisosSessaoDoDispositivo == AvisosSessaoDoDispositivo.Nenhum)
        {
            identidadeSessaoDoDispositivo = sessaoDoDispositivo.Identidade;
            idTrabalho = sessaoDoDispositivo.Comando.IdentidadeTrabalho;
        }
        ObterStrings();
    }

    /// <summary>
    /// Entry point when the presenter runs; the Void input carries nothing.
    /// </summary>
    protected override async Task OnRunStarting(Void input)
    {
        await InicializarVariavels();
    }

    /// <summary>
    /// Asks the bus for the device serial number and stores it only when there is a value, no
    /// warnings and a non-null result. An exception whose message is exactly the text in the filter
    /// is swallowed; any other exception is not caught here.
    /// </summary>
    private async void GetNumeroDeSeriaDispositivo()
    {
        try
        {
            var nroSerieResult = await bus.Send(new ObterNumeroSerieDoDispositivo());

            if (nroSerieResult.TryGetValue(out NumeroSerieDoDispositivo? numeroSerieDispositivo, out var avisosNroSerie)
                && avisosNroSerie == AvisosDispositivo.Nenhum && numeroSerieDispositivo != null)
            {
                NumeroSerieDispositivo = numeroSerieDispositivo.NumeroSerie;
            }
        }
        catch (Exception ex) when (ex.Message == "The table 'dispositivo'.' was not found.")
        {
            // Se a tabela não existe, apenas ignore
        }
    }

    /// <summary>
    /// Builds the displayed version from the assembly's informational version, defaulting to
    /// "0.0.0". Anything after '+' is dropped. Every dot-separated part but the last is copied with
    /// its dot, and the last part is reduced by one when it parses as an int. For example,
    /// "2.5.7+abc" becomes "2.5.6". A non-numeric last part such as "2.5.rc" is kept as it is.
    /// </summary>
    private void GetInformacaoVersao()
    {
        var attribute = typeof(ModeloApresentacaoTelaInicialFertil).Assembly
            .GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>();
        var informational = attribute?.InformationalVersion ?? "0.0.0";
        // Remove sufixo de metadado como "+huash"
        var simplified = informational.Split('+')[0];
        // Decrementa o último componente numérico (18.18.9.1 -> 18.18.9.0)
        var parts = simplified.Split('.');
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < parts.Length - 1; i++)
        {
            sb.Append(parts[i]);
            sb.Append('.');
        }
        if (int.TryParse(parts[^1], out var last))
        {
            sb.Append(last - 1);
        }
        else
        {
            sb.Append(parts[^1]);
        }
        VersionInfo = sb.ToString();
    }

    /// <summary>
    /// Works out the application name and the controller types for the configuration menu. It first
    /// gets or initialises the device's application record through the repository, then loads that
    /// record's default configuration. If the application record cannot be read cleanly, it shows a
    /// prompt and opens the configuration screen instead.
    /// </summary>
    private async Task ObterNomeDoAplicativo()
    {
        if (identidadeSessaoDoDispositivo == null)
        {
            return;
        }

        // Consultar o tipo de aplicativo e aplicar configurações conforme o tipo

        var consultaTipoAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, identidadeSessaoDoDispositivo!.IdentidadeDispositivo, identidadeSessaoDoDispositivo!.IdentidadeDispositivo);
        // Only this first query decides between the normal path and the redirect; if the later
        // configuration query fails, nothing on screen changes.
        if (consultaTipoAplicativo.TryGetValue(out var dispositivoAplicativo, out var avisosConsulta)
            && avisosConsulta == AvisosDispositivoAplicativo.Nenhum)
        {
            var consulta = await bus.Send(new ObterConfiguracaoAplicativo(identidadeSessaoDoDispositivo!.IdentidadeDispositivo, dispositivoAplicativo!.ConfiguracaoPadrao!));

            // No warning check here: any returned value is used, whatever warnings came with it.
            if (consulta.TryGetValue(out ConfiguracaoAplicativo? configuracaoAplicativo, out var avisosConfiguracaoAplicativo))
            {
                // The configured name is shown first and then overwritten for the two recognised
                // configuration values.
                NomeDoAplicativo = configuracaoAplicativo.Nome;
                // Cleared by both switch cases; any other configuration value leaves it true,
                // which resets the controller-type array to null below. IsAplicativoEnabled is not
                // touched in that case.
                var nextIfPassou = true; // Desativa a chamada de sair da tela quando passa por algum if ao final do bloco

                // The default configuration's Valor is cast to the fertilizer configuration enum
                // to pick the case.
                var idTipoAplicativo = (IdentidadeConfiguracaoAplicativoFertilizacao)dispositivoAplicativo.ConfiguracaoPadrao!.Valor;
                switch (idTipoAplicativo)
                {
                    case IdentidadeConfiguracaoAplicativoFertilizacao.PluviosidadePorRotacaoRoda:
                        NomeDoAplicativo = "Fertil Motor Posicional";
                        IsAplicativoEnabled = true;
                        // The positional case builds a single-element array with controller number
                        // 2 under the Fertil application type.
                        var identidadeTipoControladorPosicional = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Fertil, 2);
                        this.identidadesTiposControlador = new[] { identidadeTipoControladorPosicional };

                        nextIfPassou = false;
                        break;

                    case IdentidadeConfiguracaoAplicativoFertilizacao.PluviosidadePorPressao:
                        NomeDoAplicativo = "Fertil Motor Hidráulico";
                        IsAplicativoEnabled = true;
                        // The hydraulic case uses controller number 1 under the same application
                        // type.
                        var identidadeTipoControladorHidraulico = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Fertil, 1);
                        this.identidadesTiposControlador = new[] { identidadeTipoControladorHidraulico };

                        nextIfPassou = false;
                        break;
                }

                if (nextIfPassou) this.identidadesTiposControlador = null;
            }
        }
        else // Apresentar CTA e mover para a proxima página
        {
            // The prompt text replaces the name and the application is shown as disabled before
            // the redirect.
            NomeDoAplicativo = StringsFertil.SelecioneTipoDeControlador;
            IsAplicativoEnabled = false;

            // The awaited SwitchTo on the injected SynchronizationContext comes before the push,
            // so the navigation continues on that context after the bus awaits.
            await synchronizationContext.SwitchTo();

            // Opens the application configuration screen; when it returns, this method ends
            // without reloading the name.
            await navigationController.PushAsync<ModeloApresentacaoConfiguracaoAplicativoFertilizacao>(fabricaApresentacaoConfiguracaoAplicativo.Create());
        }
    }

    /// <summary>
    /// Re-reads the session by device and session identity, then loads the operator and the vehicle
    /// named in its command. Each lookup runs only when its id is present, and each name is set
    /// only on a warning-free reply, so a failed lookup leaves the previous text on screen.
    /// </summary>
    private async Task ObterNomeOperadorFertil()
    {
        if (identidadeSessaoDoDispositivo == null)
        {
            return;
        }

        var retornoSessaoIniciada = await bus.Send(new ObterSessaoDoDispositivo(identidadeSessaoDoDispositivo!.IdentidadeDispositivo, identidadeSessaoDoDispositivo!));

        if (retornoSessaoIniciada.TryGetValue(out SessaoDoDispositivo? sessaoDoDispositivo, out AvisosSessaoDoDispositivo avisosSessaoDoDispositivo)
        && avisosSessaoDoDispositivo == AvisosSessaoDoDispositivo.Nenhum)
        {
            if (sessaoDoDispositivo.Comando.IdentidadeOperador != null)
            {
                var consultaOperador = await bus.Send(new ObterOperador(identidadeSessaoDoDispositivo!.IdentidadeDispositivo, sessaoDoDispositivo.Comando.IdentidadeOperador!));
                if (consultaOperador.TryGetValue(out Operador? operador, out AvisosOperador avisosOperador) && avisosOperador == AvisosOperador.Nenhum)
                {
                    NomeOperador = operador!.Nome;
                }
            }

            if (sessaoDoDispositivo.Comando.IdentidadeVeiculo != null)
            {
                var consultaVeiculo = await bus.Send(new ObterVeiculo(identidadeSessaoDoDispositivo!.IdentidadeDispositivo, sessaoDoDispositivo.Comando.IdentidadeVeiculo));
                if (consultaVeiculo.TryGetValue(out var veiculo, out var avisosVeiculo) && avisosVeiculo == AvisosVeiculo.Nenhum)
                {
                    NomeVeiculo = veiculo.Nome;
                }
            }
        }
    }

    /// <summary>
    /// Handler for the navigation button; async void, so the command does not wait for it. With no
    /// job, it first opens the job-management screen; a null result means no job was chosen, and it
    /// stops. It then writes the job id into the freshly read session command. Only when
    /// AlterarComandoSessaoDoDispositivo returns Nenhum does it open the controller options screen.
    /// </summary>
    private async void TaskBtnNavegacao()
    {
        if (identidadeSessaoDoDispositivo == null) return;

        if (idTrabalho == null)
        {
            // The current id (null here) is passed in, and the screen's result replaces it.
            idTrabalho = await navigationController.PushAsync(fabricaTelaGerenciarTrabalho.Create(), idTrabalho);
            if (idTrabalho == null)
            {
                return;
            }
            await ObterNomeDoTrabalho();
        }

        // The session is fetched again rather than reused, so the command that gets changed is the
        // one the bus holds now.
        var retornoSessaoIniciada = await bus.Send(new ObterSessaoDoDispositivo(identidadeSessaoDoDispositivo.IdentidadeDispositivo, identidadeSessaoDoDispositivo));

        if (retornoSessaoIniciada.TryGetValue(out SessaoDoDispositivo? sessaoDoDispositivo, out AvisosSessaoDoDispositivo avisosSessaoDoDispositivo)
            && avisosSessaoDoDispositivo == AvisosSessaoDoDispositivo.Nenhum)
        {
            // The change is sent to the bus below; the session object itself is not stored here.
            sessaoDoDispositivo.Comando.IdentidadeTrabalho = idTrabalho;
            var cmd = new AlterarComandoSessaoDoDispositivo(identidadeSessaoDoDispositivo.IdentidadeDispositivo, sessaoDoDispositivo.Identidade, sessaoDoDispositivo.Comando);
            var resultado = await bus.Send(cmd);

            if (resultado == AvisosSessaoDoDispositivo.Nenhum)
            {
                await navigationController.PushAsync(fabricaOpcoesControladorFertil.Create());
            }
        }
    }

    /// <summary>
    /// Fills the labels in a fixed order: operator and vehicle, then job, then application. The
    /// application step comes last, so its possible redirect to the configuration screen happens
    /// after the other names are set. Being async void, its callers cannot await it.
    /// </summary>
    private async void ObterStrings()
    {
        await ObterNomeOperadorFertil();
        await ObterNomeDoTrabalho();
        await ObterNomeDoAplicativo();
    }

    /// <summary>
    /// Closes this screen, the same as the back button.
    /// </summary>
    private async Task TaskBtnGerenciar()
    {
        await navigationController.PopAsync(this);
    }

    /// <summary>
    /// Does nothing while no controller types were found, for example before the application lookup
    /// finishes or for an unrecognised configuration.
    /// </summary>
    private async Task TaskBtnMenuConfiguracao()
    {
        if (identidadesTiposControlador != null)
            await navigationController.PushAsync(fabricaApresentacaoTelaSelecaoMenuConfiguracao.Create(), identidadesTiposControlador);
    }

    private async Task TaskComandoSelecionarTrabalho()
    {
        // Opens job management with the current id as input. Unlike the report and navigation
        // buttons, the result is stored even when it is null, so backing out clears the job and
        // the label falls back to the no-job text.
        var idNovo = await navigationController.PushAsync(fabricaTelaGerenciarTrabalho.Create(), idTrabalho);

        idTrabalho = idNovo;

        await ObterNomeDoTrabalho();
    }

    /// <summary>
    /// Makes sure there is a job before opening reports: with none, it asks for one and stops if
    /// the screen returns null. It reloads the job name, then opens the report menu for that job
    /// id.
    /// </summary>
    private async Task TaskBtnRelatorio()
    {
        if (idTrabalho == null)
        {
            idTrabalho = await navigationController.PushAsync(fabricaTelaGerenciarTrabalho.Create(), idTrabalho);
            if (idTrabalho == null)
            {
                return;
            }
            await ObterNomeDoTrabalho();
        }

        await navigationController.PushAsync(fabricaApresentacaoRelatorio.Create(), idTrabalho);
    }

    /// <summary>
    /// With no session identity or no job id, it shows the no-job text at once. Otherwise it asks
    /// the bus for the job and sets the name only on a warning-free reply; on failure the previous
    /// name stays visible.
    /// </summary>
    private async Task ObterNomeDoTrabalho()
    {
        if (identidadeSessaoDoDispositivo == null || idTrabalho == null)
        {
            NomeDoTrabalho = StringsFertil.SemTrabalho;
            return;
        }
        var consultaTrabalho = await bus.Send(new ObterTrabalho(identidadeSessaoDoDispositivo.IdentidadeDispositivo, idTrabalho));
        if (consultaTrabalho.TryGetValue(out Trabalho? trabalho, out AvisosTrabalho avisosTrabalhoDados)
            && avisosTrabalhoDados == AvisosTrabalho.Nenhum)
        {
            NomeDoTrabalho = trabalho.Nome;
        }
    }

    /// <summary>
    /// Removes this screen from the navigation stack.
    /// </summary>
    private async Task TaskBtnVoltar()
    {
        await navigationController.PopAsync(this);
    }
}
