/*
 * Loads the Fertil controller's tank capacity and alarm level for the current device session,
 * exposes them as bindable values, and writes them back when saved. On start it picks the Fertil
 * entry from the input identities and asks the bus for the device session. It then fetches the
 * controlling device record, and if that fails it initializes the applying device first and then
 * the controlling device. The loaded record is held in a field shared by start and save. Save
 * turns the alarm amount back into a percentage, stores the record through the repository, and
 * fires the popup command when the result equals NenhumDado.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Instalacao.Instalacao;

/// <summary>
/// Takes the array of controller type identities as run input and produces no output value.
/// </summary>
public class ModeloApresentacaoConfiguracaoDoReservatorio : PresentationModelBase<IdentidadeTipoControlador[], Solribex.Void>
{
    private readonly Bus bus;
    private readonly SynchronizationContext synchronizationContext;
    private readonly MessageDialog messageDialog;
    private readonly NavigationController navigationController;

    /// <summary>
    /// Stays null until OnRunStarting loads or initializes a record; FuncaoSalvar checks it to
    /// decide whether anything is stored.
    /// </summary>
    private DispositivoControlando<ParametroTipoAplicacaoFertil>? dispositivoControlando = null;

    private ICommand comandoVoltar;
    private ICommand comandoSalvar;
    /// <summary>
    /// Built with an empty action in the constructor; because the public setter can replace it,
    /// FuncaoSalvar runs whatever command is current.
    /// </summary>
    private ICommand showPopupSalvar;
    private float rawCapacidadeDoTanque;
    /// <summary>
    /// Alarm level as an absolute amount of the tank capacity, not the stored percentage.
    /// </summary>
    private float rawKgNivelAlarme;

    public ModeloApresentacaoConfiguracaoDoReservatorio(
        Bus bus,
        SynchronizationContext synchronizationContext,
        MessageDialog messageDialog,
        NavigationController navigationController)
    {
        this.bus = bus;
        this.synchronizationContext = synchronizationContext;
        this.messageDialog = messageDialog;
        this.navigationController = navigationController;

        ComandoVoltar = new SynchronizedCommand(FuncaoVoltar, SynchronizationBehavior.AwaitAsyncCompletionOnSamePersistentThread, true);
        ComandoSalvar = new SynchronizedCommand(FuncaoSalvar, SynchronizationBehavior.AwaitAsyncCompletionOnSamePersistentThread, true);
        ShowPopupSalvar = new SynchronizedCommand(() => { }, SynchronizationBehavior.AwaitAsyncCompletionOnSamePersistentThread, true);
    }

    public ICommand ComandoVoltar
    {
        get => comandoVoltar;
        set
        {
            // Assigning the same command again raises no PropertyChanged.
            if (Equals(comandoVoltar, value))
            {
                return;
            }
            comandoVoltar = value;
            OnPropertyChanged(nameof(ComandoVoltar));
        }
    }

    public ICommand ComandoSalvar
    {
        get => comandoSalvar;
        set
        {
            if (Equals(comandoSalvar, value))
            {
                return;
            }
            comandoSalvar = value;
            OnPropertyChanged(nameof(ComandoSalvar));
        }
    }

    public ICommand ShowPopupSalvar
    {
        get => showPopupSalvar;
        set
        {
            if (Equals(showPopupSalvar, value))
            {
                return;
            }
            showPopupSalvar = value;
            OnPropertyChanged(nameof(ShowPopupSalvar));
        }
    }

    public float CapacidadeDoTanque
    {
        get => rawCapacidadeDoTanque;
        set
        {
            // Exact float comparison, so only a real change notifies bindings.
            if (rawCapacidadeDoTanque == value)
            {
                return;
            }
            rawCapacidadeDoTanque = value;
            OnPropertyChanged(nameof(CapacidadeDoTanque));
        }
    }

    public float KgNivelAlarme
    {
        get => rawKgNivelAlarme;
        set
        {
            if (rawKgNivelAlarme == value)
            {
                return;
            }
            rawKgNivelAlarme = value;
            OnPropertyChanged(nameof(KgNivelAlarme));
        }
    }

    protected override async Task OnRunStarting(IdentidadeTipoControlador[] input)
    {
        // Only the first Fertil entry is used; an empty array or one with no Fertil entry leads to
        // the error dialog below.
        var identidadeTipoControlador = input.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Fertil);
        if (identidadeTipoControlador is not null)
        {
            var resultSessao = await bus
                .Send(new ObterSessaoDoDispositivo())
                .WithSync();

            // On failure the warnings are shown and both values keep their defaults, so a later
            // save only navigates back.
            if (!resultSessao.TryGetValue(out var sessaoDoDispositivo, out var avisos))
            {
                await messageDialog
                    .ShowAsync($"Sessao do Dispositivo fechada", avisos.ToString(), EventLevel.Error, MessageDialogResult.OK)
                    .WithSync();
            }
            else
            {
                // Pairs the session's device with the chosen controller type to address the
                // controlling record.
                var identidadeDispositivoControlando = new IdentidadeDispositivoControlando(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, identidadeTipoControlador);

                var resultDispositivoControlando = await RepositorioDispositivoControlandoFertil
                    .Obter(bus, identidadeDispositivoControlando.IdentidadeDispositivo, identidadeDispositivoControlando.IdentidadeDispositivo, (IdentidadeTipoControladorFertil)identidadeTipoControlador.Valor)
                    .WithSync();

                if (resultDispositivoControlando.TryGetValue(out dispositivoControlando, out _))
                {
                    // A missing capacity becomes 0.
                    CapacidadeDoTanque = dispositivoControlando.Parametros.CapacidadeDoTanqueP1 ?? default;
                    // The stored percentage becomes an amount: capacity 500 with NivelDoAlarme 20
                    // gives 500 * 20 / 100 = 100.
                    KgNivelAlarme = CapacidadeDoTanque * (dispositivoControlando.Parametros.NivelDoAlarme ?? default) / 100;
                }
                else
                {
                    // The applying record is obtained or created before any attempt to create the
                    // controlling record.
                    var resultDispositivoAplicando = await RepositorioDispositivoAplicandoFertil
                        .ObterOuInicializar(bus, identidadeDispositivoControlando.IdentidadeDispositivo, identidadeDispositivoControlando.IdentidadeDispositivo)
                        .WithSync();

                    // If the applying record can't be obtained, nothing is loaded and the view
                    // stays at its defaults.
                    if (resultDispositivoAplicando.TryGetValue(out _, out _))
                    {
                        resultDispositivoControlando = await RepositorioDispositivoControlandoFertil
                            .ObterOuInicializar(bus, identidadeDispositivoControlando.IdentidadeDispositivo, identidadeDispositivoControlando.IdentidadeDispositivo, (IdentidadeTipoControladorFertil)identidadeTipoControlador.Valor, new Metre(3.0))
                            .WithSync();

                        if (resultDispositivoControlando.TryGetValue(out dispositivoControlando, out _))
                        {
                            // Same conversion as above, applied to the newly initialized record.
                            CapacidadeDoTanque = dispositivoControlando.Parametros.CapacidadeDoTanqueP1 ?? default;
                            KgNivelAlarme = CapacidadeDoTanque * (dispositivoControlando.Parametros.NivelDoAlarme ?? default) / 100;
                        }
                    }
                }
            }
        }
        else
        {
            await messageDialog
                .ShowAsync($"Não recebeu controlador Fertil", null, EventLevel.Error, MessageDialogResult.OK)
                .WithSync();
        }
    }

    /// <summary>
    /// No resources are held, so finishing has nothing to release.
    /// </summary>
    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    private async Task FuncaoVoltar()
    {
        // Removes this model from the navigation stack without storing anything.
        await navigationController
            .PopAsync(this)
            .WithSync();
    }

    private async Task FuncaoSalvar()
    {
        // With no record loaded there is nothing to store, so saving just navigates back.
        if (dispositivoControlando == default)
        {
            await navigationController
            .PopAsync(this)
            .WithSync();

            return;
        }

        dispositivoControlando.Parametros.CapacidadeDoTanqueP1 = CapacidadeDoTanque;
        // Inverse of the load conversion: capacity 500 with KgNivelAlarme 100 gives 100 / 500 *
        // 100 = 20. A capacity of 0 or less stores 0 and avoids dividing by zero.
        dispositivoControlando.Parametros.NivelDoAlarme = CapacidadeDoTanque > 0 ? KgNivelAlarme / CapacidadeDoTanque * 100 : 0;
        // The record is changed in place and then stored under its own device identity.
        var result = await RepositorioDispositivoControlandoFertil
                .Alterar(bus, dispositivoControlando.Identidade.IdentidadeDispositivo, dispositivoControlando)
                .WithSync();

        // Send runs the delegate synchronously on the captured context, so the popup command runs
        // there. The popup runs only when the result equals NenhumDado. Saving does not navigate
        // back.
        synchronizationContext.Send(_ =>
        {
            if (result == AvisosDispositivoControlando.NenhumDado)
            {
                ShowPopupSalvar.Execute(null);
            }
        }, null);
    }
}
