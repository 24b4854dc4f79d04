/*
 * Edits the GPS receiver connection: serial port, baud rate and antenna type, all stored on the
 * device's application record. When the run starts, it lists the serial ports and then loads the
 * record through the repository, filling the selections with defaults where values are missing.
 * Saving asks for confirmation and changes the sensor selection around a repository update. It
 * then finalizes the controller, waits, finishes the run and exits the process. Collections and
 * properties bound to the view are updated on the given SynchronizationContext.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Infraestrutura.Native;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

public class ModeloApresentacaoConfiguracoesGpsEletricoTaxaFixa: PresentationModelBase<Void, Void>
{
    #region Construtores

    public ModeloApresentacaoConfiguracoesGpsEletricoTaxaFixa(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, MonitorDispositivos monitorDispositivos, SelecaoTipoSensorPosicao selecaoTipoSensorPosicao, SerialPortFactory serialPortFactory, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
    {
        this.SerialPortFactory = serialPortFactory;
        this.Bus = bus;
        this.MessageDialog = messageDialog;
        this.SynchronizationContext = synchronizationContext;
        this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;
        this.MonitorDispositivos = monitorDispositivos;
        // Starting selection and a one-item list, so the list is never empty before
        // BuscarPortaSeriais fills it. InicializarDadosConfiguracaoGps falls back to its first
        // entry.
        this.PortaSerialSelecionada = "cu.usbserial-1410";
        this.ListaPortasSeriais = new ObservableCollection<String>() { this.PortaSerialSelecionada };
        // Every TipoSensorPosicao value, in declaration order, is offered as an antenna choice.
        this.ListaTipoAntena = Enum.GetValues(typeof(TipoSensorPosicao)).Cast<TipoSensorPosicao>().ToList();
        // Empty device record until the repository load succeeds. Until then, it also gets past
        // the null check in TaskAlterarSensorPreciso.
        this.DispositivoAplicativo = new DispositivoAplicativo<ParametrosAplicativoSpreader>();
        this.SelecaoTipoSensorPosicao = selecaoTipoSensorPosicao;

        // Offered baud rates. 115200 is the default used when the stored record has none.
        List<UInt32> listaBaunds = new List<UInt32> { 9600, 14400, 19200, 38400, 57600, 115200, 230400 };

        this.ListaBaundrate = listaBaunds;

        this.ComandoSalvar = new SynchronizedCommand(TaskSalvar);
    }
    #endregion

    public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }

    public SelecaoTipoSensorPosicao SelecaoTipoSensorPosicao { get; }

    
    public IReadOnlyCollection<TipoSensorPosicao> ListaTipoAntena { get; }


    private TipoSensorPosicao tipoAntenaSelecionado;
    public TipoSensorPosicao TipoAntenaSelecionado
    {
        get => tipoAntenaSelecionado;
        set
        {
            if (tipoAntenaSelecionado == value)
                return;

            tipoAntenaSelecionado = value;
            OnPropertyChanged(nameof(TipoAntenaSelecionado));
        }
    }

    #region Baund rate
    private ObservableCollection<String> listaPortasSeriais;

    public ObservableCollection<String> ListaPortasSeriais
    {
        get => listaPortasSeriais;
        private set
        {
            if(Equals(listaPortasSeriais, value))
                return;

            listaPortasSeriais = value;
            OnPropertyChanged(nameof(ListaPortasSeriais));
        }
    }

    private String portaSerialSelecionada;

    public String PortaSerialSelecionada
    {
        get => portaSerialSelecionada;
        set
        {
            if(String.Equals(portaSerialSelecionada, value))
                return;

            portaSerialSelecionada = value;
            OnPropertyChanged(nameof(PortaSerialSelecionada));
        }
    }

    public IReadOnlyCollection<UInt32> ListaBaundrate { get; }

    private UInt32 baundrateSelecionado;
    public UInt32 BaundrateSelecionado
    {
        get => baundrateSelecionado;
        set
        {
            if (baundrateSelecionado == value)
                return;

            baundrateSelecionado = value;
            OnPropertyChanged(nameof(BaundrateSelecionado));
        }
    }
    #endregion

    private MonitorDispositivos monitorDispositivos;
    public MonitorDispositivos MonitorDispositivos
    {
        get => monitorDispositivos;
        set 
        {
            if(Equals(monitorDispositivos, value))
                return;

            monitorDispositivos = value;
            OnPropertyChanged(nameof(MonitorDispositivos));
        }
    }

    private DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo;

    public DispositivoAplicativo<ParametrosAplicativoSpreader> DispositivoAplicativo
    {
        get => dispositivoAplicativo;
        set
        {
            if (dispositivoAplicativo == value)
                return;

            dispositivoAplicativo = value;
            OnPropertyChanged(nameof(DispositivoAplicativo));
        }
    }


    public SerialPortFactory SerialPortFactory { get; }
    public Bus Bus { get; }
    public MessageDialog MessageDialog { get; }
    public SynchronizationContext SynchronizationContext { get; }


    #region Comandos

    private ICommand comandoSalvar;

    public ICommand ComandoSalvar
    {
        get => comandoSalvar;
        set
        {
            if (Equals(comandoSalvar, value))
                return;

            comandoSalvar = value;
            OnPropertyChanged(nameof(ComandoSalvar));
        }
    }
    #endregion

    #region Funcoes publicas

    /// <summary>
    /// An async void method, so its caller cannot await it or observe its exceptions. OnRunStarting
    /// relies on this to return at once. Ports are requested before the stored record is read.
    /// </summary>
    public async void InicializarValores()
    {
        // busca portas seriais disponíveis
        this.BuscarPortaSeriais();
        // busca porta no repositorio
        await InicializarDadosConfiguracaoGps().WithSync();
    }

    #endregion
    #region Propriedade herdada

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    protected async Task InicializarDadosConfiguracaoGps()
    {
        // Gets the application record for this device, or initializes one if none exists. The
        // device identity is passed for both identity arguments.
        Result<DispositivoAplicativo<ParametrosAplicativoSpreader>, AvisosDispositivoAplicativo> consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(Bus, this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).WithSync();

        // TryGetValue yields either the record or the warning that explains the failure.
        if (consultaDispAplicativo.TryGetValue(out DispositivoAplicativo<ParametrosAplicativoSpreader> valor, out AvisosDispositivoAplicativo aviso))
        {
            this.DispositivoAplicativo = valor;
            
            // Switches to the view's context before setting the bound selection properties.
            await SynchronizationContext.SwitchTo();
            
            // Each empty stored value falls back: to the first listed port, to the Interno
            // antenna, or to 115200 baud.
            this.PortaSerialSelecionada = DispositivoAplicativo.Parametros.Porta ?? this.ListaPortasSeriais[0];
            this.TipoAntenaSelecionado = DispositivoAplicativo.Parametros.TipoAntena ?? TipoSensorPosicao.Interno;
            this.BaundrateSelecionado = DispositivoAplicativo.Parametros.Baudrate ?? 115200;
        }
        else
        {
            // On failure, the warning's text is shown, and the selections keep their constructor
            // values.
            await MessageDialog.ShowAsync("Erro ao obter informaçoes", aviso.ToString()).WithSync();
        }
    }

    /// <summary>
    /// Returns without doing anything when there is no controller or device. Otherwise it asks the
    /// user to confirm, because a successful save ends by exiting the process.
    /// </summary>
    protected async Task TaskAlterarSensorPreciso()
    {
        if(this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador is null || DispositivoAplicativo is null)
            return;
        
        MessageDialogResult retorno = await MessageDialog.ShowQuestionAsync("O App ira Reiniciar").WithSync();

        // Cancel or No leaves everything unchanged.
        if (retorno == MessageDialogResult.Cancel || retorno == MessageDialogResult.No)
            return;
        

        // The first call uses the antenna type stored before this edit (Interno if none) with
        // false. The second call, after saving, uses the new type with true.
        await SelecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(this.DispositivoAplicativo, this.DispositivoAplicativo.Parametros.TipoAntena ?? TipoSensorPosicao.Interno, false).WithSync();


        // The selections are copied into the record's parameters before the record is persisted.
        this.DispositivoAplicativo.Parametros.Porta = this.PortaSerialSelecionada;
        this.DispositivoAplicativo.Parametros.Baudrate = this.BaundrateSelecionado;
        this.DispositivoAplicativo.Parametros.TipoAntena = this.TipoAntenaSelecionado;

        AvisosDispositivoAplicativo alteracao = await RepositorioDispositivoAplicativoSpreader.Alterar(this.Bus, this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, DispositivoAplicativo).WithSync();

        // Any result other than AlteradoComSucesso shows an error and stops. The in-memory
        // parameters keep the new values anyway.
        if (alteracao is not AvisosDispositivoAplicativo.AlteradoComSucesso)
        {
            await MessageDialog.ShowAsync("Erro ao gravar informaçoes").WithSync();
            return;
        }

        // TipoAntena was just assigned from TipoAntenaSelecionado, so the cast to
        // TipoSensorPosicao has a value.
        await SelecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(this.DispositivoAplicativo, (TipoSensorPosicao)this.DispositivoAplicativo.Parametros.TipoAntena, true).WithSync();

        // Finalizes the controller before the one-second wait that follows.
        this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoFinalizar.Execute(null);

        // Aguardar o envio dos dados à placa
        await Task.Delay(1000).NoSync();

        await Finish(Void.Value).WithSync();
        // Ends the process after the run has finished, which is the restart the user confirmed.
        Environment.Exit(0);
    }

    protected override Task OnRunStarting(Void input)
    {
        // Starts loading without awaiting it, so the run start completes immediately and the
        // values arrive later.
        InicializarValores();
        return Task.CompletedTask;
    }
    #endregion

    #region Private Functions

    private async Task TaskSalvar()
    {
        await TaskAlterarSensorPreciso().WithSync();
    }

    /// <summary>
    /// Uses the factory's port names. If listing throws, it uses a fixed list instead. The view's
    /// collection is replaced on the synchronization context.
    /// </summary>
    private void BuscarPortaSeriais()
    {
        List<String> Comports = new List<String>();

        try
        {
            Comports.AddRange(this.SerialPortFactory.GetPortNames());
        }
        catch
        {
            List<String> listaComPort = new List<String> { "/dev/cu.usbserial-14410", "COM1", "COM2", "dev/ttyHSL0", "dev/ttyHSL1" };
            Comports.AddRange(listaComPort);
        }

        // Comports is passed as the Post state and cast back inside the callback. The collection
        // is cleared and refilled there because it is bound to the view.
        this.SynchronizationContext.Post(x =>
        {
            this.ListaPortasSeriais.Clear();

            List<String> listaPortas = (List<String>)x;

            foreach (string valor in listaPortas)
            {
                ListaPortasSeriais.Add(valor);
            }

            // An empty result from the factory, without an exception, also ends with the same five
            // fixed names.
            if (ListaPortasSeriais.Count == 0)
            {
                ListaPortasSeriais.Add("/dev/cu.usbserial-14410");
                ListaPortasSeriais.Add("COM1");
                ListaPortasSeriais.Add("COM2");
                ListaPortasSeriais.Add("dev/ttyHSL0");
                ListaPortasSeriais.Add("dev/ttyHSL1");
            }
        }, Comports);
    }
    #endregion
}
