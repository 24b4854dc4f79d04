/*
 * Variant of the fertilizer configuration screen with no controller drive: it forwards its
 * dependencies to the shared base, keeps the typed controller model and identifies its
 * configuration with the application identity paired with 0.
 */
using System.Threading;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;

using Mensagens = Solribex.Maquina.Mensagens;

public class ModeloApresentacaoConfiguracaoFertilNenhum : ModeloApresentacaoConfiguracaoFertil
{
    public ModeloApresentacaoConfiguracaoFertilNenhum(Bus bus, Presentation.View.MessageDialog messageDialog, SynchronizationContext synchronizatonContext, NavigationController navigationController, MonitorDispositivos monitorDispositivos, ModeloAplicacaoControladorFertilNenhum fetilNenhum) : base(bus, messageDialog, synchronizatonContext, navigationController, monitorDispositivos, fetilNenhum)
    {
        // Kept as a typed property alongside the copy passed to the base constructor so bindings
        // can reach the Nenhum-specific model.
        ModeloAplicacaoControladorFertilNenhum = fetilNenhum; 
    }
    public ModeloAplicacaoControladorFertilNenhum ModeloAplicacaoControladorFertilNenhum { get; }
    protected override Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados.IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo => new(IdentidadeAplicativo, 0);
}
