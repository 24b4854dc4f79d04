/*
 * Serves as an abstract base for a Spreader application presentation model that hands five Fertil
 * configuration presenter factories to the shared application model. When a run starts, it loads
 * the device's spreader application record before any configuration is opened. OnRunStarting first
 * completes the base start logic, then fetches or initializes the record over the bus using the
 * session's device identity. It stores the record in DispositivoAplicativo, which raises a change
 * notification, and only then calls InicializarConfiguracao for configuration 0. If the fetch
 * fails, it shows a warning dialog with the returned warnings and navigates back instead.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;

using Solribex;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Maquina.ModeloApresentacao.Aplicativos;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using System.Threading;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;

/// <summary>
/// The base constructor receives synchronizatonContext before navigationController, the reverse of
/// this constructor's parameter order, so both arguments must stay in this order when they are
/// passed on.
/// </summary>
public abstract class AplicativoFertil<TConfig0, TConfig1, TConfig2, TConfig3, TConfig4>(
    Bus bus,
    MessageDialog messageDialog,
    NavigationController navigationController,
    SynchronizationContext synchronizatonContext,

    Factory<PresenterBase<TConfig0, SessaoDoDispositivo, Void>> fabrica0,
    Factory<PresenterBase<TConfig1, SessaoDoDispositivo, Void>> fabrica1,
    Factory<PresenterBase<TConfig2, SessaoDoDispositivo, Void>> fabrica2,
    Factory<PresenterBase<TConfig3, SessaoDoDispositivo, Void>> fabrica3,
    Factory<PresenterBase<TConfig4, SessaoDoDispositivo, Void>> fabrica4)

    : ModeloApresentacaoAplicativo<
        TConfig0,
        TConfig1,
        TConfig2,
        TConfig3,
        TConfig4>(
        bus,
        messageDialog,
        synchronizatonContext,
        navigationController,
        fabrica0,
        fabrica1,
        fabrica2,
        fabrica3,
        fabrica4
        
        )
    where TConfig0 : ModeloApresentacaoConfiguracaoFertil
    where TConfig1 : ModeloApresentacaoConfiguracaoFertil
    where TConfig2 : ModeloApresentacaoConfiguracaoFertil
    where TConfig3 : ModeloApresentacaoConfiguracaoFertil
    where TConfig4 : ModeloApresentacaoConfiguracaoFertil
{

    
    public override IdentidadeAplicativo IdentidadeAplicativo => FabricaIdentidadeAplicativo.Spreader;

    /// <summary>
    /// Starts as a new empty instance, so the property is not null before a run has loaded the real
    /// record.
    /// </summary>
    private DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo =
        new DispositivoAplicativo<ParametrosAplicativoSpreader>();

    public DispositivoAplicativo<ParametrosAplicativoSpreader> DispositivoAplicativo
    {
        get => this.dispositivoAplicativo;
        private set
        {
            // Assigning the value already held skips the PropertyChanged notification, so a
            // repeated assignment causes no redundant view updates.
            if(this.dispositivoAplicativo == value) return;
            this.dispositivoAplicativo = value;
            this.OnPropertyChanged();
        }
    }
    

    protected override async Task OnRunStarting(Void input)
    {

        // The base start finishes before the session identity is read below.
        await base.OnRunStarting(input).WithSync();

        // The device identity is passed for both arguments.
        var result = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(
            this.Bus, 
            this.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, 
            this.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).WithSync();

        if (result.TryGetValue(out var dispositivoAplicativo, out var avisos) == false)
        {
            await this.MessageDialog.ShowAsync(
                "Dispositivo Aplicativo Nao Cadastrado",
                avisos.ToString(),
                EventLevel.Warning,
                MessageDialogResult.Close).WithSync();

            // Returning right after navigating back keeps the configuration from being initialized
            // with the empty default record.
            this.VoltarComBackButtonPress();

            return;
        }


        // TryGetValue returned true on this path, so the value is asserted non-null.
        this.DispositivoAplicativo = dispositivoAplicativo!;

        await this.InicializarConfiguracao(0, false).WithSync();

    }



}
