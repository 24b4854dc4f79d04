/*
 * Defines presentation models for hydraulic fertilizer application screens, each built on
 * PresentationModelBase with Void input and output. Four of them only hold the hydraulic
 * application controller model they are given and finish their start and end hooks at once, so
 * their behavior comes from that model and from bindings to it. The navigation model adds bindable
 * state: a device monitor set through SetMonitorDispositivos, two integer settings, a collection
 * of imported polygons, and a status command forwarded from the controller model. Its setters
 * notify only when the value actually changes.
 */
using System.Threading;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using System.Collections.ObjectModel;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using System.Windows.Input;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo
{
    /// <summary>
    /// Configuração da calibração
    /// </summary>
    public class ModeloApresentacaoConfiguracaoCalibracaoHidraulico : PresentationModelBase<Void, Void>
    {
        /// <summary>
        /// The controller model is stored as given and cannot be replaced later, since its property
        /// has only a getter.
        /// </summary>
        public ModeloApresentacaoConfiguracaoCalibracaoHidraulico(ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        }

        public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

        /// <summary>
        /// Both lifecycle hooks return an already completed task, so running this model does no
        /// work of its own.
        /// </summary>
        protected override Task OnRunFinishing()
        {
            return Task.CompletedTask;
        }

        protected override Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Has the same shape as the calibration model: a holder for the hydraulic controller model
    /// with lifecycle hooks that do nothing.
    /// </summary>
    public class ModeloApresentacaoConfiguracaoInformacaoDoSistemaHidraulico : PresentationModelBase<Void, Void>
    {
        public ModeloApresentacaoConfiguracaoInformacaoDoSistemaHidraulico(ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        }

        public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

        protected override Task OnRunFinishing()
        {
            return Task.CompletedTask;
        }

        protected override Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Configuração para testar o atuador
    /// </summary>
    public class ModeloApresentacaoConfiguracaoTesteRPMMaximoHidraulico : PresentationModelBase<Void, Void>
    {
        /// <summary>
        /// Holds the hydraulic controller model for the actuator test; start and finish complete at
        /// once, leaving any test logic to that model.
        /// </summary>
        public ModeloApresentacaoConfiguracaoTesteRPMMaximoHidraulico(ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        }

        public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

        protected override Task OnRunFinishing()
        {
            return Task.CompletedTask;
        }

        protected override Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }
    }


    /// <summary>
    /// Another holder with the same no-op start and finish, wrapping only the hydraulic controller
    /// model.
    /// </summary>
    public class ModeloApresentacaoConfiguracaoVerificarOProdutoHidraulico : PresentationModelBase<Void, Void>
    {
        public ModeloApresentacaoConfiguracaoVerificarOProdutoHidraulico(ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        }

        public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

        protected override Task OnRunFinishing()
        {
            return Task.CompletedTask;
        }

        protected override Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Navegação do aplicativo
    /// </summary>
    public class ModeloApresentacaoNavegacaoFertilHidraulico : PresentationModelBase<Void, Void>
    {
        private readonly Bus bus;

        /// <summary>
        /// Null until SetMonitorDispositivos supplies a monitor, so anything bound to
        /// MonitorDispositivos must handle null.
        /// </summary>
        private MonitorDispositivos? monitorDispositivos;

        private int forceVistaAerea;

        /// <summary>
        /// Starts at 1000 and changes only through its property setter, which notifies bindings.
        /// </summary>
        private int quantidadeMaximaGeometriasKdTree = 1000;

        public ModeloApresentacaoNavegacaoFertilHidraulico(Bus bus, SynchronizationContext synchronizationContext, ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico)
        {
            this.bus = bus;
            ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;

            // Created once here, so ImportedPolygonos is never null and bindings keep the same
            // instance for the life of the model.
            ImportedPolygonos = new ObservableCollection<InformacaoShapePoligono>();
        }

        public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }
        public MonitorDispositivos? MonitorDispositivos
        {
            get => monitorDispositivos;
            private set
            {
                // The comparison is null-safe, so passing the same monitor twice, or null twice,
                // raises no notification.
                if (Equals(monitorDispositivos, value)) return;
                monitorDispositivos = value;
                OnPropertyChanged(nameof(MonitorDispositivos));
            }
        }
        /// <summary>
        /// This setter raises PropertyChanged only for a different number, so writing the same
        /// value again does not re-trigger bindings.
        /// </summary>
        public int ForceVistaAerea
        {
            get => forceVistaAerea;
            set
            {
                if (forceVistaAerea == value) return;
                forceVistaAerea = value;
                OnPropertyChanged(nameof(ForceVistaAerea));
            }
        }

        public int QuantidadeMaximaGeometriasKdTree
        {
            get => quantidadeMaximaGeometriasKdTree;
            set
            {
                if (quantidadeMaximaGeometriasKdTree == value) return;
                quantidadeMaximaGeometriasKdTree = value;
                OnPropertyChanged(nameof(QuantidadeMaximaGeometriasKdTree));
            }
        }

        /// <summary>
        /// Getter only: items are added or removed on this single collection, whose own change
        /// events update bindings.
        /// </summary>
        public ObservableCollection<InformacaoShapePoligono> ImportedPolygonos { get; }

        /// <summary>
        /// Read from the controller model on every access. This class raises no PropertyChanged for
        /// it, so a command replaced on the controller model is seen only on the next read.
        /// </summary>
        public ICommand? ComandoAlterarStatus => ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlterarStatus;


        /// <summary>
        /// This is the public way to set the monitor, because the property setter is private.
        /// Passing null clears it.
        /// </summary>
        public void SetMonitorDispositivos(MonitorDispositivos? monitorDispositivos)
        {
            MonitorDispositivos = monitorDispositivos;
        }

        /// <summary>
        /// The start and finish hooks do nothing, so state here changes through the properties and
        /// SetMonitorDispositivos rather than through the run lifecycle.
        /// </summary>
        protected override Task OnRunFinishing()
        {
            return Task.CompletedTask;
        }

        protected override Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }
    }
}
