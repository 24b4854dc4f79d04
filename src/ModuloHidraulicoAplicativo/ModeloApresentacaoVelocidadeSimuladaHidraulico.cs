/*
 * Drives a screen that turns a simulated-speed mode on and off for a hydraulic-motor fertilizer
 * controller, lets the user step the simulated speed and set the dose, and sends those values over
 * the bus as a ComandoFertilVelocidadeSimulada. InitializarParametrosAplicativoSpreader loads the
 * spreader device parameters, seeds VelocidadeSimulada from the theoretical speed, and builds the
 * command from the controller's identity and first dose. The start/stop action clears the
 * controller's running test flags. It then sends either the current speed and dose or -1 values,
 * and flips StatusSimulado only when the send succeeds. While simulation is on, each speed or dose
 * edit is resent at once. All paths read and mutate one shared command instance, so edits made
 * while the mode is off are carried by the next send.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.ModeloAplicacao.Controlador;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

/// <summary>
/// Runs with an array of controller type identities as input and returns no result; the view reads
/// state through the properties, which raise change notifications.
/// </summary>
public class ModeloApresentacaoVelocidadeSimuladaHidraulico : PresentationModelBase<IdentidadeTipoControlador[], Solribex.Void>
{
    private readonly Bus bus;
    private readonly NavigationController navigationController;
    private readonly MessageDialog messageDialog;
    private readonly System.Threading.SynchronizationContext synchronizationContext;
    private bool status;
    /// <summary>
    /// Holds the product of the motor-test turn count and the product-one calibration, for example
    /// 10 turns times 0.5 gives 5.
    /// </summary>
    private float valormediacalibra;
    private ComandoFertilVelocidadeSimulada comandoFertilVelocidadeSimulada;
    private ICommand comandoIniciarVelocidadeSimulada;
    private ICommand comandoVelocidadeSimulada;
    private ParametrosAplicativoSpreader parametrosAplicativoSpreader;
    private bool testeInicializado = false;
    private float dose;
    private float velocidadeSimulada;

    public ModeloApresentacaoVelocidadeSimuladaHidraulico(
        Bus bus,
        NavigationController navigationController,
        System.Threading.SynchronizationContext synchronizationContext,
        MessageDialog messageDialog,
        ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico,
        ModeloApresentacaoConfiguracaoDoAplicativoHidraulico modeloApresentacaoConfiguracaoDoAplicativoHidraulico,
        ModeloApresentacaoQuantidadeDeProdutoHidraulico modeloApresentacaoQuantidadeDeProdutoHidraulico)
    {
        this.bus = bus;
        this.navigationController = navigationController;
        this.synchronizationContext = synchronizationContext;
        this.messageDialog = messageDialog;
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        // Speed and dose commands receive the view's command parameter and parse it as text; the
        // start/stop and back commands take no parameter.
        ComandoIniciarVelocidadeSImulada = new SynchronizedCommand(FuncaoComandoIniciarVelocidadeSimulada);
        ComandoDose = new SynchronizedCommand(TaskAlterarDose);
        ComandoVoltar = new SynchronizedCommand(Voltar);
        ComandoVelocidadeSimulada = new SynchronizedCommand(TaskComandoAlteraVelocidadeSimulada);
        // An empty command is created here so the speed and dose handlers have an instance to
        // write to before initialization replaces it.
        ComandoFertilVelocidadeSimulada = new ComandoFertilVelocidadeSimulada();
        ModeloApresentacaoConfiguracaoDoAplicativoHidraulico = modeloApresentacaoConfiguracaoDoAplicativoHidraulico;
        ModeloApresentacaoQuantidadeDeProdutoHidraulico = modeloApresentacaoQuantidadeDeProdutoHidraulico;
    }
    public bool Status
    {
        get => status;
        set
        {
            // The equality check stops PropertyChanged from being raised when the value is
            // unchanged.
            if (status == value) return;
            status = value;
            OnPropertyChanged(nameof(Status));
        }
    }
    public float ValorMediaCalibra
    {
        get => valormediacalibra; 
        set
        {
            if (valormediacalibra == value) return;
            valormediacalibra = value;
            OnPropertyChanged(nameof(ValorMediaCalibra));
        }
    }

    public ComandoFertilVelocidadeSimulada ComandoFertilVelocidadeSimulada
    {
        get => comandoFertilVelocidadeSimulada;
        set
        {
            if (Equals(comandoFertilVelocidadeSimulada, value)) return;
            comandoFertilVelocidadeSimulada = value;
            OnPropertyChanged(nameof(ComandoFertilVelocidadeSimulada));
        }
    }

    public ICommand ComandoIniciarVelocidadeSImulada
    {
        get => comandoIniciarVelocidadeSimulada;
        set
        {
            if (Equals(comandoIniciarVelocidadeSimulada, value)) return;
            comandoIniciarVelocidadeSimulada = value;
            OnPropertyChanged(nameof(ComandoIniciarVelocidadeSImulada));
        }
    }
    public ICommand ComandoVelocidadeSimulada
    {
        get => comandoVelocidadeSimulada;
        set
        {
            if (Equals(comandoVelocidadeSimulada, value)) return;
            comandoVelocidadeSimulada = value;
            OnPropertyChanged(nameof(ComandoVelocidadeSimulada));
        }
    }

    /// <summary>
    /// Get-only; assigned once in the constructor.
    /// </summary>
    public ICommand ComandoVoltar { get; }
    public ICommand ComandoDose { get; }



    public ParametrosAplicativoSpreader ParametrosAplicativoSpreader
    {
        get => parametrosAplicativoSpreader;
        set
        {
            if (Equals(parametrosAplicativoSpreader, value)) return;
            parametrosAplicativoSpreader = value;
            OnPropertyChanged(nameof(ParametrosAplicativoSpreader));
        }
    }

    public bool TesteInicializado
    {
        get => testeInicializado;
        set
        {
            if (testeInicializado == value) return;
            testeInicializado = value;
            OnPropertyChanged(nameof(TesteInicializado));
        }
    }

    public float Dose
    {
        get => dose;
        set
        {
            if (dose == value) return;
            dose = value;
            OnPropertyChanged(nameof(Dose));
        }
    }

    public float VelocidadeSimulada
    {
        get => velocidadeSimulada;
        set
        {
            if (velocidadeSimulada == value) return;
            velocidadeSimulada = value;
            OnPropertyChanged(nameof(VelocidadeSimulada));
        }
    }
    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }
    public ModeloApresentacaoConfiguracaoDoAplicativoHidraulico ModeloApresentacaoConfiguracaoDoAplicativoHidraulico { get; }

    public ModeloApresentacaoQuantidadeDeProdutoHidraulico ModeloApresentacaoQuantidadeDeProdutoHidraulico { get; }
    /// <summary>
    /// Callers cannot await this async void method, so right after it returns the parameters and
    /// the command may still hold their earlier values.
    /// </summary>
    public async void InitializarParametrosAplicativoSpreader()
    {
        // Both identity arguments receive the same device identity.
        var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(
              bus,
              ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
              ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).NoSync();

        // If the query yields no device, nothing on this model changes.
        if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var avisos))
        {
            ParametrosAplicativoSpreader = ParametrosAplicativoSpreader.Criar(dispositivoAplicativo.Parametros.ListarParametros());
            VelocidadeSimulada = ParametrosAplicativoSpreader.VelocidadeTeorica.Value;
          
            // These early returns happen after the parameters and speed are set, so the command
            // keeps its constructor default while VelocidadeSimulada already holds the theoretical
            // speed.
            if (ModeloAplicacaoControladorFertilMotorHidraulico.Identidade == null) return;
            if (ModeloAplicacaoControladorFertilMotorHidraulico.Parametros == null) return;
            
                ComandoFertilVelocidadeSimulada = new ComandoFertilVelocidadeSimulada(
                    ModeloAplicacaoControladorFertilMotorHidraulico.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorHidraulico.Identidade, null, -1, -1, -1);
                ComandoFertilVelocidadeSimulada.VelocidadeSimulada = new Mathematics.Model.Dimensions.Speed.KilometrePerHour(VelocidadeSimulada);
                // The chained assignment sets the Dose property and the command's Dose1 to the
                // controller's first dose in one step.
                ComandoFertilVelocidadeSimulada.Dose1 = Dose = ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose1.Value;

                ValorMediaCalibra = ParametrosAplicativoSpreader.QuantidadeDeGirosNoTesteMotor.Value * ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.CalibracaoProdutoUm.Value;                
        }
    }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Rebuilds the session list as 1..QuantidadeSessao only when its count differs. For example,
    /// QuantidadeSessao 4 with two entries becomes 1, 2, 3, 4. Matching counts leave the contents
    /// as they are, and a count of 0 leaves the list empty.
    /// </summary>
    protected override Task OnRunStarting(IdentidadeTipoControlador[] input)
    {
        // Without a controller on the configuration model, the list is left untouched.
        if (ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.ModeloAplicacaoControladorFertilMotorHidraulico.Controlador == null) return Task.CompletedTask;

        if (ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.ListaQuantidadeSessao.Count != ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.QuantidadeSessao)
        {
            ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.ListaQuantidadeSessao.Clear();
            for (int i = 1; i <= ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.QuantidadeSessao; i++)
            {
                ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.ListaQuantidadeSessao.Add(i);
            }
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// The parameter is a relative integer step added to the current speed, so 20 with "5" gives 25
    /// and "-1" lowers it. Text that is not an integer, such as "0.5", makes the method return with
    /// nothing changed.
    /// </summary>
    private async Task TaskComandoAlteraVelocidadeSimulada(object velocidade)
    {
        if (!int.TryParse(velocidade?.ToString(), out var numero))
        {
            return;
        }

        VelocidadeSimulada = VelocidadeSimulada + numero;
        // The command is updated even when simulation is off, so it always mirrors the displayed
        // speed.
        ComandoFertilVelocidadeSimulada.VelocidadeSimulada = new Mathematics.Model.Dimensions.Speed.KilometrePerHour(VelocidadeSimulada);

        // The value is sent live only while simulating. A failed send shows a dialog but keeps the
        // new speed locally.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.StatusSimulado)
        {

            await AlterarComandoVelocidadeSimulada().WithSync();

        }
    }

    /// <summary>
    /// Toggles simulation. It first stops the controller and any test in progress, then sends the
    /// start or stop values and flips StatusSimulado.
    /// </summary>
    private async Task FuncaoComandoIniciarVelocidadeSimulada()
    {
        // Without a controller or loaded spreader parameters, nothing happens.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador == null || ParametrosAplicativoSpreader == null) return;

        // A running controller is switched off through its own status command before the simulated
        // speed is changed.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.StatusControlador.Status)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlterarStatus.Execute(false);
        }



        // Clears each of the three test-in-progress flags so no test keeps running alongside the
        // simulation.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoCalibra)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoCalibra = false;
        }

        if (ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoRpm)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoRpm = false;
        }

        if (ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoVolume)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoVolume = false;
        }

        // Starting: the current speed and Dose are copied into the command, because a previous
        // stop may have overwritten them with -1.
        if (!ModeloAplicacaoControladorFertilMotorHidraulico.StatusSimulado)
        {
            ComandoFertilVelocidadeSimulada.VelocidadeSimulada = new Mathematics.Model.Dimensions.Speed.KilometrePerHour(VelocidadeSimulada);
             ComandoFertilVelocidadeSimulada.Dose1 = Dose;

            if (!await AlterarComandoVelocidadeSimulada().WithSync()) return;


        }
        else
        {
            // Stopping: -1 is written to the speed and to all three dose fields. The Dose property
            // is left unchanged, so the next start restores Dose1 from it.
            ComandoFertilVelocidadeSimulada.VelocidadeSimulada = new Mathematics.Model.Dimensions.Speed.KilometrePerHour(-1);
            ComandoFertilVelocidadeSimulada.Dose1 = -1;
            ComandoFertilVelocidadeSimulada.Dose2 = -1;
            ComandoFertilVelocidadeSimulada.Dose3 = -1;
            if (!await AlterarComandoVelocidadeSimulada().WithSync()) return;


        }

        // Reached only when the send succeeded; a failed send returns earlier and leaves the mode
        // as it was.
        ModeloAplicacaoControladorFertilMotorHidraulico.StatusSimulado =
            !ModeloAplicacaoControladorFertilMotorHidraulico.StatusSimulado;
    }

    private async Task Voltar()
    {
        await navigationController.PopAsync(this).WithSync();
    }

    /// <summary>
    /// Returns true only when the controller replies Sucesso. Any other reply is shown as an error
    /// dialog before false is returned.
    /// </summary>
    private async Task<bool> AlterarComandoVelocidadeSimulada()
    {
        var aviso = await bus.Send(ComandoFertilVelocidadeSimulada).WithSync();

        if (aviso != AvisosControlador.Sucesso)
        {
            await messageDialog.ShowAsync(aviso.ToString(), "Erro: Comando Teste RPM Com erro", EventLevel.Error).NoSync();
        }
        return aviso == AvisosControlador.Sucesso;
    }

    /// <summary>
    /// Unlike the speed step, the parsed number replaces the dose instead of being added to it.
    /// Parsing follows the current culture, so the decimal separator depends on it.
    /// </summary>
    private async Task TaskAlterarDose(object obj)
    {
        if (!float.TryParse(obj?.ToString(), out var numero))
        {
            return;
        }

        // Updates the bound Dose and the command's Dose1 together, so a later start sends the same
        // value.
        Dose = ComandoFertilVelocidadeSimulada.Dose1 = numero;

        // While not simulating, the new dose is only stored and goes out with the next start.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.StatusSimulado)
        {
            await AlterarComandoVelocidadeSimulada().WithSync();
        }
    }
}
