/*
 * Presentation model for the hydraulic controller screen. Its one action, ReiniciarControlador,
 * stops the controller and polls MonitorDispositivos until no working device is selected, then
 * starts the controller again. If the stop does not complete in time, it closes the application.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;


namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public class ModeloApresentacaoHidraulico(
    Bus bus,
    MessageDialog messageDialog,
    NavigationController navigationController,
    SynchronizationContext synchronizationContext,
    ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico,
    MonitorDispositivos monitorDispositivos)
    : PresentationModelBase<Void, Void>
{
    public Bus Bus { get; } = bus;
    public MessageDialog MessageDialog { get; } = messageDialog;

    public MonitorDispositivos MonitorDispositivos { get; } = monitorDispositivos;
    public NavigationController NavigationController { get; } = navigationController;
    public SynchronizationContext SynchronizationContext { get; } = synchronizationContext;

    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; } = modeloAplicacaoControladorFertilMotorHidraulico;

    /// <summary>
    /// Because this is async void, callers cannot await the restart or observe when it completes.
    /// </summary>
    public async void ReiniciarControlador()
    {
        ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFinalizar.Execute(null);
        var cont = 0;
        // Polls every 500 ms. After the tenth wait (10 × 500 ms, about 5 seconds), it reports the
        // error, finishes this model and exits the process instead of restarting.
        while (MonitorDispositivos.MonitorDispositivosTrabalhando.Selecionado is not null)
        {
            await Task.Delay(500).WithSync();
            cont++;
            if(cont < 10) continue;
            await MessageDialog.ShowAsync("Erro Reiniciando Controlador, Fechando Aplicação").WithSync();
            _ = await Finish(Void.Value).WithSync();
            Environment.Exit(0);
        }
        // Reached only once Selecionado is null, so the controller is started again only after it
        // has stopped.
        ModeloAplicacaoControladorFertilMotorHidraulico.ComandoInicializar.Execute(null);
    }

    protected override Task OnRunFinishing()
        => Task.CompletedTask;

    protected override Task OnRunStarting(Void input)
        => Task.CompletedTask;
}
