/*
 * Drives a timed weight-calibration run of the electric fertilizer motor and turns the collected
 * weight into a new calibration value. InitializarParametrosAplicativoSpreader must load
 * ParametrosAplicativoSpreader first; until it does, the start, stop and save commands return
 * without acting. Starting sends ComandoFertilPeso over the bus and animates ProgressBarWidth from
 * 0 to 500 over the computed run time. Stopping raises cancelTestRequested, which the running loop
 * polls, and sends the same command with zero values. Saving divides the weight typed into
 * PesoTotalColetado by the number of motor turns and applies the result through the controller
 * model's parameter command.
 */
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.ComponentesTeorico;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloOperacao.Operacoes.Eventos;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.Mensagens.Fertil.Eventos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo.Eventos;
using Solribex.Maquina.Mensagens.ModuloOperacao.Operacoes.Eventos;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

public class ModeloApresentacaoTesteCalibracaoEletrico : PresentationModelBase<Void, Void>
{
    private readonly Bus               bus;
    /// <summary>
    /// The progress loop switches to this context before each change to ProgressBarWidth, so bound
    /// views see the update on it.
    /// </summary>
    private readonly SynchronizationContext synchronizationContext;
    /// <summary>
    /// Used by the save command for both the validation prompt and the confirmation.
    /// </summary>
    private readonly MessageDialog         messageDialog;

    private readonly NavigationController navigationController;

    public ModeloApresentacaoTesteCalibracaoEletrico(
        Bus                                         bus, NavigationController navigationController
      , SynchronizationContext?                     synchronizationContext, MessageDialog       messageDialog
      , ModeloAplicacaoControladorFertilMotorEletrico    modeloAplicacaoControladorFertilMotorEletrico
      ,  ModeloApresentacaoConfiguracaoDoAplicativoEletrico modeloApresentacaoConfiguracaoDoAplicativoEletrico)
    {
        this.bus                       = bus;
        this.navigationController      = navigationController;
        this.synchronizationContext    = synchronizationContext;
        this.messageDialog             = messageDialog;
        ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;

        // The handlers are private and reached only through these commands.
        ComandoIniciarTesteFertilPeso = new
            SynchronizedCommand(FuncaoComandoIniciarTesteFertilPeso);

        ComandoPararTesteFertilPeso = new
            SynchronizedCommand(FuncaoComandoPararTesteFertilPeso);
         ComandoSalvarNovaCalibracao = new
            SynchronizedCommand(FuncaoComandoSalvarNovaCalibracao);

        this.ModeloApresentacaoConfiguracaoDoAplicativoEletrico =
             modeloApresentacaoConfiguracaoDoAplicativoEletrico;
    }

    private ICommand? _comandoPararTesteFertilPeso;

    public ICommand? ComandoPararTesteFertilPeso
    {
        get => _comandoPararTesteFertilPeso;
        set
        {
            if(Equals(_comandoPararTesteFertilPeso, value)) return;
            _comandoPararTesteFertilPeso = value;
            OnPropertyChanged(nameof(ComandoPararTesteFertilPeso));
        }
    }
    private ICommand? _comandoSalvarNovaCalibracao;

    public ICommand? ComandoSalvarNovaCalibracao
    {
        get => _comandoSalvarNovaCalibracao;
        set
        {
            if(Equals(_comandoSalvarNovaCalibracao, value)) return;
            _comandoSalvarNovaCalibracao = value;
            OnPropertyChanged(nameof(ComandoSalvarNovaCalibracao));
        }
    }

    /// <summary>
    /// Kept as text so the view can edit it. It starts at "0", which the save command rejects
    /// because it requires a value above zero.
    /// </summary>
    private string _pesoTotalColetado = "0";

    public string PesoTotalColetado
    {
        get => _pesoTotalColetado;
        set
        {
            if(string.Equals(_pesoTotalColetado, value,
                             StringComparison.Ordinal)) return;
            _pesoTotalColetado = value;
            OnPropertyChanged(nameof(PesoTotalColetado));
        }
    }

    /// <summary>
    /// Null until InitializarParametrosAplicativoSpreader succeeds; every command handler returns
    /// early while it is null.
    /// </summary>
    private ParametrosAplicativoSpreader? _parametrosAplicativoSpreader;

    public ParametrosAplicativoSpreader? ParametrosAplicativoSpreader
    {
        get => _parametrosAplicativoSpreader;
        set
        {
            if(Equals(_parametrosAplicativoSpreader, value)) return;
            _parametrosAplicativoSpreader = value;
            OnPropertyChanged(nameof(ParametrosAplicativoSpreader));
        }
    }

    /// <summary>
    /// Looks up, or creates, the application device for the session's device through the bus,
    /// passing the same identity for both arguments. On success it rebuilds the parameters from the
    /// device's list. On failure the warnings are discarded and the parameters stay as they were.
    /// Being async void, it cannot be awaited, so commands may still see null parameters until it
    /// finishes.
    /// </summary>
    public async void InitializarParametrosAplicativoSpreader()
    {
        //Inicializa os parametros do aplicativo
        var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader
                                          .ObterOuInicializar(bus, ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo
                                                                    .Identidade.IdentidadeDispositivo
                                                                    , ModeloAplicacaoControladorFertilMotorEletrico
                                                                    .SessaoDoDispositivo.Identidade
                                                                    .IdentidadeDispositivo)
                                          .NoSync();
        if(consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var avisos))
        {
            ParametrosAplicativoSpreader
                = ParametrosAplicativoSpreader.Criar(dispositivoAplicativo!.Parametros.ListarParametros());
        }
    }

    private double _progressBarWidth;

    public double ProgressBarWidth
    {
        get => _progressBarWidth;
        set
        {
            // TestInitialized is derived from the width, so it is raised with every real change.
            if(_progressBarWidth == value) return;
            _progressBarWidth = value;
            // Notifica mudanças na propriedade calculada
            OnPropertyChanged(nameof(TestInitialized));

            // Notifica mudanças na propriedade
            OnPropertyChanged(nameof(ProgressBarWidth));
        }
    }

    /// <summary>
    /// True only while a run is mid-way: 0 (idle or stopped) and 500 (finished) both give false.
    /// </summary>
    public bool TestInitialized
    {
        get
        {
            var progress = ProgressBarWidth;
            return progress > 0 && progress < 500;
        }
    }

    public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }

    public ModeloApresentacaoConfiguracaoDoAplicativoEletrico ModeloApresentacaoConfiguracaoDoAplicativoEletrico { get; }

    private ICommand? _comandoIniciarTesteFertilPeso;

    public ICommand? ComandoIniciarTesteFertilPeso
    {
        get => _comandoIniciarTesteFertilPeso;
        set
        {
            if(Equals(_comandoIniciarTesteFertilPeso, value)) return;
            _comandoIniciarTesteFertilPeso = value;
            OnPropertyChanged(nameof(ComandoIniciarTesteFertilPeso));
        }
    }

    /// <summary>
    /// Written by the stop handler and read by the start loop after each tick; volatile so the loop
    /// sees the latest value.
    /// </summary>
    private volatile bool cancelTestRequested;

    /// <summary>
    /// No setup or teardown is done when the run starts or finishes.
    /// </summary>
    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Missing rpm and turn values fall back to 300 and 50, and the run time is turns / rpm * 60
    /// seconds. For example, 50 turns at 300 rpm gives 10 s, so the bar gains 500 / 10 = 50 on each
    /// of 10 one-second ticks and is then set to exactly 500.
    /// </summary>
    private async void FuncaoComandoIniciarTesteFertilPeso()
    {
        if(ModeloAplicacaoControladorFertilMotorEletrico.Controlador == null ||
           ParametrosAplicativoSpreader == null) return;

        // Cleared before sending so a stop from an earlier run does not end this one.
        cancelTestRequested = false;

        var rpmCalibracao = ParametrosAplicativoSpreader.RpmCalibracao ?? 300f;
        var quantidadeDeGirosNoTesteMotor = ParametrosAplicativoSpreader.QuantidadeDeGirosNoTesteMotor ?? 50;

        var comando = new ComandoFertilPeso(ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade
                                                                                         .IdentidadeDispositivo,
                                            ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade,
                                            LocalControlador.AplicativoLocal, rpmCalibracao, quantidadeDeGirosNoTesteMotor,
                                            EnumProduto.Adubo);
        
        await bus.Send(comando).WithSync();
        var tempoParaMotorRodar = new Mathematics.Model.Dimensions.Time.Second(quantidadeDeGirosNoTesteMotor / rpmCalibracao * 60f);

        ProgressBarWidth = 0;
        var progress = 500 / tempoParaMotorRodar.Value;
        // Runs once per started second: 7.5 s gives 8 ticks of about 66.7, so the width passes 500
        // before the final assignment sets it to 500.
        for(var i = 0; i < tempoParaMotorRodar.Value; i++)
        {
            await Task.Delay(1000).NoSync();

            await synchronizationContext.SwitchTo();

            ProgressBarWidth += progress;

            await Task.Delay(0).WithSync();

            // Checked after the increment, so after a stop the bar can show one more step before
            // it returns to 0.
            if(cancelTestRequested)
            {
                ProgressBarWidth = 0;
                return;
            }
        }

        await synchronizationContext.SwitchTo();
        ProgressBarWidth = 500;
    }

    /// <summary>
    /// Raises the cancel flag and clears the bar at once, then sends ComandoFertilPeso with zero
    /// rpm and zero turns. A running start loop exits on its next check.
    /// </summary>
    private async void FuncaoComandoPararTesteFertilPeso()
    {
        if(ModeloAplicacaoControladorFertilMotorEletrico.Controlador == null ||
           ParametrosAplicativoSpreader == null) return;

        cancelTestRequested = true;

        ProgressBarWidth = 0;

        var comando = new ComandoFertilPeso(ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade
                                                                                         .IdentidadeDispositivo,
                                            ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade,
                                            LocalControlador.AplicativoLocal,
                                            0,
                                            0,
                                            EnumProduto.Adubo);
        await bus.Send(comando).NoSync();
    }

    /// <summary>
    /// Turns the collected weight into a per-turn value. For example, 250 collected over the
    /// default 50 turns stores 5 in CalibracaoProdutoUm. The text must parse as a float in the
    /// current culture and be above zero; otherwise a prompt is shown and nothing changes.
    /// </summary>
    private void FuncaoComandoSalvarNovaCalibracao()
    {
        if(ParametrosAplicativoSpreader == null)
        {
            return;
        }

        if(!(float.TryParse(PesoTotalColetado, out var pesoTotalColetado) && pesoTotalColetado > 0))
        {
            messageDialog.ShowAsync("Preencha o peso coletado");
            return;
        }

        // The confirmation is not awaited and appears before the value is stored and the parameter
        // command runs.
        messageDialog.ShowAsync("Calibração alterada");
        ModeloAplicacaoControladorFertilMotorEletrico.ParametrosEditavel.CalibracaoProdutoUm = pesoTotalColetado / (ParametrosAplicativoSpreader.QuantidadeDeGirosNoTesteMotor ?? 50);
                 
        // Hands the edited parameters to the controller model's own command, with no argument.
        ModeloAplicacaoControladorFertilMotorEletrico.ComandoAlteraParametroFertil.Execute(null);
    }
}
