/*
 * Backs a report screen for the electric-motor fertilizer controller that looks up the client
 * linked to the device session. TaskBuscarPlanejamento, also exposed as ComandoBuscarPlanejamento,
 * sends an ObterCliente request over the Bus and stores the answer in Cliente, which notifies the
 * view. The run start and finish hooks do no work.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

using Maquina.Mensagens.ModuloCapacidade.Clientes;
using Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
using Solribex;
using Framework.Aplicacao.Messaging;
using System.Windows.Input;
using Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Presentation.View;
using Presentation.View.UseCase;
using static System.Threading.Tasks.Task;

public class ModeloApresentacaoRelatorioEletrico
    : PresentationModelBase<Void, Void>
{
    /// <summary>
    /// Holds the last client found and stays null until a lookup succeeds.
    /// </summary>
    private Cliente? cliente;

    
    public ICommand ComandoBuscarPlanejamento { get; }

    public ModeloApresentacaoRelatorioEletrico(Bus bus, MonitorDispositivos monitorDispositivos, ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico)
    {
        Bus = bus;
        ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
        ComandoBuscarPlanejamento = new SynchronizedCommand(TaskBuscarPlanejamento, SynchronizationBehavior.Block);
        MonitorDispositivos = monitorDispositivos;
    }
    public Bus Bus { get; }

    public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }
    public MonitorDispositivos MonitorDispositivos { get; }

    public Cliente? Cliente
    {
        get => cliente;
        private set
        {
            if (Equals(cliente, value))
                return;

            cliente = value;
            OnPropertyChanged();
        }
    }

    private string enTransladoPorcentagem = string.Empty;

    public string EnTransladoPorcentagem
    {
        get => enTransladoPorcentagem;
        private set
        {
            // Ordinal comparison skips the notification when the text is unchanged; the other
            // percentage setters use the same check.
            if (string.Equals(enTransladoPorcentagem, value, StringComparison.Ordinal))
                return;

            enTransladoPorcentagem = value;
            OnPropertyChanged();
        }
    }

    private string trabalhadoPorcentagem = string.Empty;

    public string TrabalhadoPorcentagem
    {
        get => trabalhadoPorcentagem;
        private set
        {
            if (string.Equals(trabalhadoPorcentagem, value, StringComparison.Ordinal))
                return;

            trabalhadoPorcentagem = value;
            OnPropertyChanged();
        }
    }
    
    private string paradoPorcentagem = string.Empty;

    public string ParadoPorcentagem
    {
        get => paradoPorcentagem;
        private set
        {
            if (string.Equals(paradoPorcentagem, value, StringComparison.Ordinal))
                return;

            paradoPorcentagem = value;
            OnPropertyChanged();
        }
    }

    public async Task TaskBuscarPlanejamento()
    {
        // The request pairs the device identity with the client identity from the session
        // configuration, and both are read from SessaoDoDispositivo at the moment the command
        // runs.
        var produtoPesquisa = new ObterCliente(ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Configuracao.IdentidadeCliente);
        var resultadoGetCliente = await Bus.Send(produtoPesquisa).WithSync();

        // On failure the error is discarded and Cliente keeps its previous value, so a failed
        // lookup does not clear an earlier result. The local cliente shadows the field, so the
        // assignment goes through the property setter and raises PropertyChanged when the value
        // differs.
        if (resultadoGetCliente.TryGetValue(out var cliente, out var _))
        {
            Cliente = cliente;
        }
    }
    
    protected override Task OnRunFinishing()
    {
        return CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
        return CompletedTask;
    }
}
