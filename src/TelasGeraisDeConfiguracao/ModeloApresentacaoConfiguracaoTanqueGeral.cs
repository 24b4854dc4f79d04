/*
 * Presentation model for a tank settings screen that takes a controller type identity paired with
 * a float as its run input and exposes it for binding. It also offers a back command that pops
 * this model off the navigation stack. Both properties raise change notification only when the
 * value actually changes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;

public class ModeloApresentacaoConfiguracaoTanqueGeral : PresentationModelBase<Tuple<IdentidadeTipoControlador, float>, Solribex.Void>
{
    //- PROPRIEDADES
    private ICommand comandoVoltar;
    public ICommand ComandoVoltar 
    { 
        get => comandoVoltar; 
        set 
        {
            // Equal values return early, so bound views get no redundant notification.
            if (Equals(comandoVoltar, value))
                return;

            comandoVoltar = value;
            OnPropertyChanged();
        }
    }

    private Tuple<IdentidadeTipoControlador, float> tipoControladorNivelTanque;
    public Tuple<IdentidadeTipoControlador, float> TipoControladorNivelTanque { 
        get => tipoControladorNivelTanque; 
        // The setter is private, so only the run input can set this value.
        private set 
        {
            if (Equals(tipoControladorNivelTanque, value))
                return;

            tipoControladorNivelTanque = value;
            OnPropertyChanged();
        } 
    }

    //- MÉTODOS
    public ModeloApresentacaoConfiguracaoTanqueGeral(NavigationController navigationController)
    {     
        // The lambda captures the injected controller and pops this same model instance.
        ComandoVoltar = new SynchronizedCommand(async () => await navigationController.PopAsync(this).WithSync(), SynchronizationBehavior.Warning, true);
    }

    /// <summary>
    /// Storing the input raises change notification, and the method completes at once because
    /// nothing is awaited.
    /// </summary>
    protected override Task OnRunStarting(Tuple<IdentidadeTipoControlador, float> input)
    {
        TipoControladorNivelTanque = input;
        return Task.CompletedTask;
    }
}
