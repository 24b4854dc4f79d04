/*
 * Backs a maintenance setup screen that is run with an array of controller type identities and
 * returns nothing. OnRunStarting stores that array, and the motor-configuration command later
 * forwards it to a presenter that the constructor creates once. The serial-port command asks the
 * bus for the current device session and, if none is returned, shows an error dialog and stops.
 * Otherwise it connects through ComunicacaoPortaSerial using the port name from
 * ConfiguracaoTemporaria and, only when that succeeds, waits for the electronics. The back command
 * pops this screen.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Manutencao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.DependencyInversion;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Maquina.Controladores.Mensagens;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.ObtenhaSessaoDoDispositivoDialog;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Validate;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;

public class ModeloApresentacaoTelaSelecaoInstalacaoManutencaoFertil :
    PresentationModelBase<IdentidadeTipoControlador[], Void>
{
    private readonly NavigationController navigationController;
    /// <summary>
    /// Built once from the factory in the constructor, so every motor-configuration push reuses the
    /// same presenter instance.
    /// </summary>
    private PresenterBase<ModeloApresentacaoConfiguracaoMotor, IdentidadeTipoControlador[], Void> apresentacaoConfiguracaoMotor;
    private readonly ConfiguracaoTemporaria configuracaoTemporaria;
    private readonly ComunicacaoPortaSerial comunicacaoPortaSerial;
    private readonly Bus bus;
    private readonly MessageDialog messageDialog;

    public ModeloApresentacaoTelaSelecaoInstalacaoManutencaoFertil(
        NavigationController navigationController,
        Bus bus, 
        Factory<PresenterBase<ModeloApresentacaoConfiguracaoMotor, IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoMotor, 
        MessageDialog messageDialog, 
        ComunicacaoPortaSerial comunicacaoPortaSerial, 
        ConfiguracaoTemporaria configuracaoTemporaria, 
        InformacaoHeader informacaoHeader)
    {
        this.bus = bus;
        this.comunicacaoPortaSerial = comunicacaoPortaSerial;
        this.navigationController = navigationController;
        this.configuracaoTemporaria = configuracaoTemporaria;
        this.messageDialog = messageDialog;
        InformacaoHeader = informacaoHeader;
        
        apresentacaoConfiguracaoMotor = fabricaApresentacaoConfiguracaoMotor.Create();
        
        BtnPortaSerial = new SynchronizedCommand(TaskAbrirPortaSerial);
        BtnConfiguracaoMotor = new SynchronizedCommand(FuncaoBtnConfiguracaoMotor);
        ComandoVoltar = new SynchronizedCommand(Voltar);
        
        // Starts as an empty array, so pushing the motor-configuration screen before OnRunStarting
        // runs forwards zero identities.
        identidadesTipoControlador = [];
    }

    public InformacaoHeader InformacaoHeader { get; }

    /// <summary>
    /// The setter raises OnPropertyChanged only when Equals reports a different command, so
    /// assigning the same instance again sends no notification. The other command properties follow
    /// the same pattern.
    /// </summary>
    public ICommand ComandoVoltar
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand BtnPortaSerial
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand BtnConfiguracaoMotor
    {
        get;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    IdentidadeTipoControlador[] identidadesTipoControlador;

    protected override Task OnRunStarting(IdentidadeTipoControlador[] input)
    {
        // Keeps the caller's array reference rather than a copy, so the next motor-configuration
        // push sees any later changes the caller makes to its elements.
        identidadesTipoControlador = input;
        return Task.CompletedTask;
    }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    private async Task TaskAbrirPortaSerial()
    {
        Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo> consulta = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();

        // When the bus result holds a warning instead of a session, its text is shown as an error
        // and the method returns before any port is touched.
        if(!consulta.TryGetValue(out SessaoDoDispositivo sessaoDoDispositivo, out var aviso))
        {
            await messageDialog.ShowAsync("Sessao do Dispositivo fechada", aviso.ToString(),  EventLevel.Error).WithSync();
            return;
        }

        // The application identity later passed to AguardarEletronica is fixed to
        // FabricaIdentidadeAplicativo.Spreader with the value 1, whatever session was returned.
        IdentidadeConfiguracaoAplicativo idAplicacaoAplicativo = new IdentidadeConfiguracaoAplicativo(
            FabricaIdentidadeAplicativo.Spreader, 1);

        // The port name is read on each click, so a change to ConfiguracaoTemporaria between
        // clicks applies to the next connection attempt.
        var porta = configuracaoTemporaria.NomePorta;
        bool ok = await comunicacaoPortaSerial.ConectarPortaSerial(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, porta, 115200).WithSync();
        
        // AguardarEletronica runs only after ConectarPortaSerial reports true. On false the dialog
        // shows the port name together with the fixed closed-port text.
        if(!ok)
            await messageDialog.ShowAsync(porta, "Porta Fechada", EventLevel.Error).WithSync();
        else
            await comunicacaoPortaSerial.AguardarEletronica(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, idAplicacaoAplicativo, 10, true).WithSync();
    }
    
    private async Task FuncaoBtnConfiguracaoMotor()
    {
        await navigationController.PushAsync(apresentacaoConfiguracaoMotor, identidadesTipoControlador).WithSync();
    }


    private async Task Voltar()
    {
        await navigationController.PopAsync(this).WithSync();
    }
}
