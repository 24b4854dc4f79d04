/*
 * Backs a GPS settings screen for the hydraulic fertilizer controller. It offers antenna types,
 * serial ports and baud rates, loads the stored choices, and saves them before restarting the
 * process. When a run starts, OnRunStarting fires InicializarValores, which fills the port list on
 * the synchronization context and then reads the device record through
 * RepositorioDispositivoAplicativoSpreader. The record's port, antenna type and baud rate are
 * copied into the bindable properties, or defaults are used. ComandoSalvar runs
 * TaskAlterarSensorPreciso, which asks for confirmation, writes the selections back into
 * DispositivoAplicativo, stores it, finalizes the controller and exits the application.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Infraestrutura.Native;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public class ModeloApresentacaoConfiguracoesGpsHidraulico : PresentationModelBase<Void, Void>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private TipoSensorPosicao tipoAntenaSelecionado;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ObservableCollection<string> listaPortasSeriais = null!;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string portaSerialSelecionada = null!;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private uint baundrateSelecionado;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MonitorDispositivos monitorDispositivosAtual = null!;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo = null!;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private System.Windows.Input.ICommand comandoSalvar = null!;

    public ModeloApresentacaoConfiguracoesGpsHidraulico(
        Bus bus,
        MessageDialog messageDialog,
        SynchronizationContext synchronizationContext,
        MonitorDispositivos monitorDispositivos,
        SelecaoTipoSensorPosicao selecaoTipoSensorPosicao,
        SerialPortFactory serialPortFactory,
        ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico)
    {
        SerialPortFactory = serialPortFactory;
        Bus = bus;
        MessageDialog = messageDialog;
        SynchronizationContext = synchronizationContext;
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        MonitorDispositivos = monitorDispositivos;
        // Seeds the selection and the list with the same entry, so the port picker has a matching
        // item before the real port list is loaded.
        PortaSerialSelecionada = "cu.usbserial-1410";
        ListaPortasSeriais = new ObservableCollection<string> { PortaSerialSelecionada };
        // Offers every value of TipoSensorPosicao, in declaration order.
        ListaTipoAntena = Enum.GetValues<TipoSensorPosicao>().ToList();
        DispositivoAplicativo = new DispositivoAplicativo<ParametrosAplicativoSpreader>();
        SelecaoTipoSensorPosicao = selecaoTipoSensorPosicao;
        // Fixed baud rate choices. 115200, the default applied when the stored record has no baud
        // rate, is among them.
        List<uint> baudrates = [9600, 14400, 19200, 38400, 57600, 115200, 230400];
        ListaBaundrate = baudrates;
        ComandoSalvar = new SynchronizedCommand(TaskSalvar, SynchronizationBehavior.DisableWhileRunning, true);
    }

    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

    public SelecaoTipoSensorPosicao SelecaoTipoSensorPosicao { get; }

    public IReadOnlyCollection<TipoSensorPosicao> ListaTipoAntena { get; }

    /// <summary>
    /// Like the other settable properties here, raises a change notification only when the new
    /// value differs from the current one.
    /// </summary>
    public TipoSensorPosicao TipoAntenaSelecionado
    {
        get => tipoAntenaSelecionado;
        set
        {
            if (tipoAntenaSelecionado == value) return;
            tipoAntenaSelecionado = value;
            OnPropertyChanged(nameof(TipoAntenaSelecionado));
        }
    }

    public ObservableCollection<String> ListaPortasSeriais
    {
        get => listaPortasSeriais;
        private set
        {
            if (Equals(listaPortasSeriais, value)) return;
            listaPortasSeriais = value;
            OnPropertyChanged(nameof(ListaPortasSeriais));
        }
    }

    public string PortaSerialSelecionada
    {
        get => portaSerialSelecionada;
        set
        {
            // Compares ordinally, so a port name that differs only in case counts as a change.
            if (string.Equals(portaSerialSelecionada, value, StringComparison.Ordinal)) return;
            portaSerialSelecionada = value;
            OnPropertyChanged(nameof(PortaSerialSelecionada));
        }
    }

    public SerialPortFactory SerialPortFactory { get; }
    
    public IReadOnlyCollection<uint> ListaBaundrate { get; }

    public uint BaundrateSelecionado
    {
        get => baundrateSelecionado;
        set
        {
            if (baundrateSelecionado == value) return;
            baundrateSelecionado = value;
            OnPropertyChanged(nameof(BaundrateSelecionado));
        }
    }

    public MonitorDispositivos MonitorDispositivos
    {
        get => monitorDispositivosAtual;
        set
        {
            if (Equals(monitorDispositivosAtual, value)) return;
            monitorDispositivosAtual = value;
            OnPropertyChanged(nameof(MonitorDispositivos));
        }
    }

    public DispositivoAplicativo<ParametrosAplicativoSpreader> DispositivoAplicativo
    {
        get => dispositivoAplicativo;
        set
        {
            if (dispositivoAplicativo == value) return;
            dispositivoAplicativo = value;
            OnPropertyChanged(nameof(DispositivoAplicativo));
        }
    }

    public Bus Bus { get; }
    
    public MessageDialog MessageDialog { get; }
    
    public SynchronizationContext SynchronizationContext { get; }

    public System.Windows.Input.ICommand ComandoSalvar
    {
        get => comandoSalvar;
        set
        {
            if (Equals(comandoSalvar, value)) return;
            comandoSalvar = value;
            OnPropertyChanged(nameof(ComandoSalvar));
        }
    }

    /// <summary>
    /// Because this is async void, OnRunStarting cannot await it: the run starts before the values
    /// arrive, and failures after the first await are not surfaced through a returned task.
    /// </summary>
    public async void InicializarValores()
    {
        // The port list must be filled first, because InicializarDadosConfiguracaoGps falls back
        // to its first entry.
        BuscarPortaSeriais();
        await InicializarDadosConfiguracaoGps().WithSync();
    }

    protected override Task OnRunFinishing()
        => Task.CompletedTask;

    protected async Task InicializarDadosConfiguracaoGps()
    {
        // Requests the stored device record through ObterOuInicializar, passing the session's
        // device identity for both identity arguments.
        var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(Bus, ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                        ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).WithSync();
        // On failure nothing is copied, and the properties keep the values set in the constructor.
        if (consultaDispAplicativo.TryGetValue(out var retornoDispositivoValue, out var retornoDispositivoAvisos))
        {
            DispositivoAplicativo = retornoDispositivoValue;
            // Missing stored values fall back to defaults: the first listed port (the list has at
            // least one entry because BuscarPortaSeriais never leaves it empty),
            // SensorDeAreaCampoPreciso, and 115200 baud.
            PortaSerialSelecionada = DispositivoAplicativo.Parametros.Porta ?? ListaPortasSeriais[0];
            TipoAntenaSelecionado = DispositivoAplicativo.Parametros.TipoAntena ?? TipoSensorPosicao.SensorDeAreaCampoPreciso;
            BaundrateSelecionado = DispositivoAplicativo.Parametros.Baudrate ?? 115200;
        }
        else
        {
            await MessageDialog.ShowAsync("Erro ao obter informaçoes", retornoDispositivoAvisos.ToString()).WithSync();
        }

    }

    /// <summary>
    /// Applies the selections. It needs both a controller and a device record, and otherwise
    /// returns without showing any dialog.
    /// </summary>
    protected async Task TaskAlterarSensorPreciso()
    {
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador == null || DispositivoAplicativo == null)
        {
            return;
        }

        var retorno = await MessageDialog.ShowQuestionAsync("O App ira Reiniciar").WithSync();
        // Only Negative and Canceled abort; any other result continues to the save and the
        // restart.
        if (retorno.Equals(MessageDialogResult.Negative) || retorno.Equals(MessageDialogResult.Canceled))
        {
            return;
        }
        // Called with the type stored before this save (or SensorDeAreaCampoPreciso when none is
        // stored), before the new selections are written into the parameters.
        await SelecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(DispositivoAplicativo, DispositivoAplicativo.Parametros.TipoAntena ?? TipoSensorPosicao.SensorDeAreaCampoPreciso, false, true).WithSync();
        // The selections are copied into the in-memory record here, so they remain there even if
        // the save below fails.
        DispositivoAplicativo.Parametros.Porta = PortaSerialSelecionada;
        DispositivoAplicativo.Parametros.Baudrate = BaundrateSelecionado;
        DispositivoAplicativo.Parametros.TipoAntena = TipoAntenaSelecionado;
           
        var alteracao = await RepositorioDispositivoAplicativoSpreader.Alterar(Bus, ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,  DispositivoAplicativo)
            .WithSync();
        // Any warning other than Nenhum shows an error and stops, leaving the controller running
        // and the second sensor selection unapplied.
        if (alteracao != AvisosDispositivoAplicativo.Nenhum)
        {
            await MessageDialog.ShowAsync("Erro ao gravar informaçoes").WithSync();
            return;
        }
        // TipoAntena was just assigned from a non-nullable property, so .Value cannot throw here.
        // This call uses the newly chosen type.
        await SelecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(DispositivoAplicativo, DispositivoAplicativo.Parametros.TipoAntena!.Value, true, true).WithSync();
        

        // Finalizes the controller and waits one second without capturing the context. It then
        // finishes this model and only afterwards terminates the process with exit code 0.
        ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFinalizar.Execute(null);
        await Task.Delay(1000).NoSync();

        _ = await Finish(Void.Value).WithSync();
        Environment.Exit(0);
    }
    
    protected override Task OnRunStarting(Void input)
    {
        InicializarValores();
        return Task.CompletedTask;
    }

    async Task TaskSalvar()
    {
        await TaskAlterarSensorPreciso().WithSync();
    }

    /// <summary>
    /// Collects port names off the context, then replaces the bound list's contents on the
    /// synchronization context.
    /// </summary>
    void BuscarPortaSeriais()
    {
        List<string> portas = [];
        // If the factory throws, a fixed fallback list is used instead of the detected ports.
        try
        {
            portas.AddRange(SerialPortFactory.GetPortNames());
        }
        catch
        {
            List<string> lisPorSerials =
            [
                "/dev/cu.usbserial-14410",
                "COM1", "COM2",
                "dev/ttyHSL0", "dev/ttyHSL1",
            ];
            portas.AddRange(lisPorSerials);
        }
        // Send runs the delegate synchronously on the context, so the list is complete when this
        // method returns. The collected ports travel as the state argument.
        SynchronizationContext.Send(x =>
        {
            ListaPortasSeriais.Clear();
            var lista = (x as List<string>)!;
            foreach (var porta in lista)
            {
                ListaPortasSeriais.Add(porta);
            }

            // Covers a factory that returned no ports without throwing, by adding the same
            // fallback names as the catch block.
            if (ListaPortasSeriais.Count == 0)
            {
                ListaPortasSeriais.Add("/dev/cu.usbserial-14410");
                ListaPortasSeriais.Add("COM1");
                ListaPortasSeriais.Add("COM2");
                ListaPortasSeriais.Add("dev/ttyHSL0");
                ListaPortasSeriais.Add("dev/ttyHSL1");
            }
            

        }, portas);
    }

}
