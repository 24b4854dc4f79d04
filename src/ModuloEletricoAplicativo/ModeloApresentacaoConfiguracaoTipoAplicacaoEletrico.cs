/*
 * Presentation model for the application-type configuration screen; it only exposes the
 * electric-motor fertilizer controller model given to its constructor and has no state or commands
 * of its own.
 */
using System.Threading.Tasks;
using Solribex;
using Solribex.Presentation.View.UseCase;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo
{
	public class ModeloApresentacaoConfiguracaoTipoAplicacaoEletrico : PresentationModelBase<Void,Void>
	{
		public ModeloApresentacaoConfiguracaoTipoAplicacaoEletrico(ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico)
		{
			this.ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
		}
		public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }
		/// <summary>
		/// The start and finish hooks do no work, so running this model neither loads nor saves
		/// anything.
		/// </summary>
		protected override Task OnRunFinishing() => Task.CompletedTask;
		protected override Task OnRunStarting(Void input) => Task.CompletedTask;


	}
}
