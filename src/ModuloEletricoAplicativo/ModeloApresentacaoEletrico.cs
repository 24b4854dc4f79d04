/*
 * Holds the message bus, dialog service, navigation controller, synchronization context and
 * electric-motor controller model it is given, and exposes each as a read-only property. It takes
 * no input and produces no result.
 */
using System.Threading;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

	public class ModeloApresentacaoEletrico : PresentationModelBase<Void, Void>
	{
		public ModeloApresentacaoEletrico(Bus bus,
			MessageDialog messageDialog,
			NavigationController navigationController,
			SynchronizationContext synchronizationContext,
			ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico)
		{
			Bus = bus;
			MessageDialog = messageDialog;
			NavigationController = navigationController;
			SynchronizationContext = synchronizationContext;
			ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
		}

		public Bus Bus { get; }
		public MessageDialog MessageDialog { get; }
		public NavigationController NavigationController { get; }
		public SynchronizationContext SynchronizationContext { get; }

		public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }


		protected override Task OnRunFinishing()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Nothing is prepared when the run starts or finishes; the model only carries the injected
		/// services.
		/// </summary>
		protected override Task OnRunStarting(Void input)
		{
			return Task.CompletedTask;
		}
	}
