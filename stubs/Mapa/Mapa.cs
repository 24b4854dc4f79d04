// Stand-in for the terminal's 3D map renderer (a renderer: plain stand-in that keeps map identities and click callbacks).
using System.Numerics;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Mapa.Mensagens
{
    public enum AvisosMapa
    {
        NenhumAviso,
        MapaNaoEncontrado
    }

    public enum LayerType
    {
        DefaultLayer,
        PinLayer
    }

    public enum ImageType
    {
        PinMapMarker
    }
}

namespace Solribex.Mapa.Mensagens.Mapas.Dados
{
    public interface IMapa3DLight;

    public sealed record IdentidadeMapa(int Valor);
}

namespace Solribex.Mapa.Mensagens.Mapas
{
    using Solribex.Mapa.Mensagens.Mapas.Dados;

    public sealed record CadastrarMapa(IMapa3DLight Mapa) : Message<IdentidadeMapa?>;

    public sealed record DescadastrarMapa(IdentidadeMapa Identidade) : Message<AvisosMapa>;

    public sealed record RedesenharMapa(IdentidadeMapa? Identidade) : Message<AvisosMapa>;

    public sealed record ConfigurarMapa(IdentidadeMapa Identidade, float ZoomMaximo) : Message<AvisosMapa>;

    public sealed record LigarPerspectiva(IdentidadeMapa Identidade, bool Ligar) : Message<AvisosMapa>;

    public sealed record LigarVistaAerea(IdentidadeMapa Identidade, float MinX, float MinY, float MaxX, float MaxY) : Message<AvisosMapa>;

    public sealed record AlterarZoom(IdentidadeMapa Identidade, bool Aproximar) : Message<AvisosMapa>;

    public sealed record AlterarVisibilidadeGrid(IdentidadeMapa Identidade, bool Visivel, bool Redesenhar) : Message<AvisosMapa>;

    public sealed record DefinirClickCallback(IdentidadeMapa Identidade, Action<Vector2> Callback) : Message<AvisosMapa>;
}

namespace Solribex.Mapa.Mensagens.Veiculos.Dados
{
    using Solribex.Mapa.Mensagens.Mapas.Dados;

    public sealed record IdentidadeMapaVeiculo(IdentidadeMapa IdentidadeMapa, byte Valor);
}

namespace Solribex.Mapa.Mensagens.Veiculos
{
    using Solribex.Mapa.Mensagens.Veiculos.Dados;

    public sealed record SelecionarVeiculo(IdentidadeMapaVeiculo Identidade) : Message<AvisosMapa>;
}

namespace Solribex.Mapa.Mensagens.LayersImutaveis.Dados
{
    using Solribex.Mapa.Mensagens.Mapas.Dados;

    public sealed record IdentidadeMapaLayerImutavel(IdentidadeMapa IdentidadeMapa, int Valor);
}

namespace Solribex.Mapa.Mensagens.LayersImutaveis
{
    using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
    using Solribex.Mapa.Mensagens.Mapas.Dados;

    public sealed record CadastrarLayerImutavel(IdentidadeMapa IdentidadeMapa, LayerType Tipo) : Message<IdentidadeMapaLayerImutavel?>;

    public sealed record AlterarVisibilidadeLayerImutavel(IdentidadeMapaLayerImutavel Identidade, bool Visivel) : Message<AvisosMapa>;

    public sealed record AlterarLegendaImutavel(IdentidadeMapaLayerImutavel Identidade, LegendWithPaint? Legenda) : Message<AvisosMapa>;

    public sealed record AlterarDistanciaDeVizualizacaoLayerImutavel(IdentidadeMapaLayerImutavel Identidade, float Distancia) : Message<AvisosMapa>;

    public sealed record CadastrarPoligonoImutavel(IdentidadeMapaLayerImutavel Identidade, Polygon2D Poligono, float Valor) : Message<AvisosMapa>;
}

namespace Solribex.Mapa.Mensagens.LayersMutaveis.Dados
{
    using Solribex.Mapa.Mensagens.Mapas.Dados;

    public sealed record IdentidadeMapaLayerMutavel(IdentidadeMapa IdentidadeMapa, int Valor);

    public sealed record IdentidadeMapaLayerMutavelGeometria(IdentidadeMapaLayerMutavel Layer, int Valor);
}

namespace Solribex.Mapa.Mensagens.LayersMutaveis
{
    using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
    using Solribex.Mapa.Mensagens.Mapas.Dados;

    public sealed record CadastrarLayerMutavel(IdentidadeMapa? IdentidadeMapa, LayerType Tipo) : Message<IdentidadeMapaLayerMutavel?>;

    public sealed record CadastrarImagemMutavel(IdentidadeMapaLayerMutavel Layer, ImageType Tipo, Point2D Posicao, float Escala)
        : Message<IdentidadeMapaLayerMutavelGeometria?>;

    public sealed record AlterarImagemMutavel(IdentidadeMapaLayerMutavelGeometria Imagem, ImageType Tipo, Point2D Posicao, float Escala) : Message<AvisosMapa>;
}

namespace Solribex.Mapa
{
    using Solribex.Mapa.Mensagens;
    using Solribex.Mapa.Mensagens.LayersImutaveis;
    using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
    using Solribex.Mapa.Mensagens.LayersMutaveis;
    using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
    using Solribex.Mapa.Mensagens.Mapas;
    using Solribex.Mapa.Mensagens.Mapas.Dados;
    using Solribex.Mapa.Mensagens.Veiculos;

    public sealed class RenderizadorMapa
    {
        private readonly Dictionary<IdentidadeMapa, Action<Vector2>?> mapas = [];
        private int contador;

        public RenderizadorMapa(Bus bus)
        {
            bus.RegisterHandler<CadastrarMapa, IdentidadeMapa?>(_ =>
            {
                var identidade = new IdentidadeMapa(Interlocked.Increment(ref contador));
                lock (mapas)
                    mapas[identidade] = null;
                return identidade;
            });
            bus.RegisterHandler<DescadastrarMapa, AvisosMapa>(m =>
            {
                lock (mapas)
                    return mapas.Remove(m.Identidade) ? AvisosMapa.NenhumAviso : AvisosMapa.MapaNaoEncontrado;
            });
            bus.RegisterHandler<DefinirClickCallback, AvisosMapa>(m =>
            {
                lock (mapas)
                {
                    if (!mapas.ContainsKey(m.Identidade))
                        return AvisosMapa.MapaNaoEncontrado;
                    mapas[m.Identidade] = m.Callback;
                    return AvisosMapa.NenhumAviso;
                }
            });
            bus.RegisterHandler<CadastrarLayerImutavel, IdentidadeMapaLayerImutavel?>(m =>
                Existe(m.IdentidadeMapa) ? new IdentidadeMapaLayerImutavel(m.IdentidadeMapa, Interlocked.Increment(ref contador)) : null);
            bus.RegisterHandler<CadastrarLayerMutavel, IdentidadeMapaLayerMutavel?>(m =>
                m.IdentidadeMapa is not null && Existe(m.IdentidadeMapa) ? new IdentidadeMapaLayerMutavel(m.IdentidadeMapa, Interlocked.Increment(ref contador)) : null);
            bus.RegisterHandler<CadastrarImagemMutavel, IdentidadeMapaLayerMutavelGeometria?>(m =>
                new IdentidadeMapaLayerMutavelGeometria(m.Layer, Interlocked.Increment(ref contador)));
            bus.RegisterHandler<CadastrarPoligonoImutavel, AvisosMapa>(m => Aviso(m.Identidade.IdentidadeMapa));
            bus.RegisterHandler<AlterarVisibilidadeLayerImutavel, AvisosMapa>(m => Aviso(m.Identidade.IdentidadeMapa));
            bus.RegisterHandler<AlterarLegendaImutavel, AvisosMapa>(m => Aviso(m.Identidade.IdentidadeMapa));
            bus.RegisterHandler<AlterarDistanciaDeVizualizacaoLayerImutavel, AvisosMapa>(m => Aviso(m.Identidade.IdentidadeMapa));
            bus.RegisterHandler<AlterarImagemMutavel, AvisosMapa>(m => Aviso(m.Imagem.Layer.IdentidadeMapa));
            bus.RegisterHandler<RedesenharMapa, AvisosMapa>(m => m.Identidade is null ? AvisosMapa.MapaNaoEncontrado : Aviso(m.Identidade));
            bus.RegisterHandler<ConfigurarMapa, AvisosMapa>(m => Aviso(m.Identidade));
            bus.RegisterHandler<LigarPerspectiva, AvisosMapa>(m => Aviso(m.Identidade));
            bus.RegisterHandler<LigarVistaAerea, AvisosMapa>(m => Aviso(m.Identidade));
            bus.RegisterHandler<AlterarZoom, AvisosMapa>(m => Aviso(m.Identidade));
            bus.RegisterHandler<AlterarVisibilidadeGrid, AvisosMapa>(m => Aviso(m.Identidade));
            bus.RegisterHandler<SelecionarVeiculo, AvisosMapa>(m => Aviso(m.Identidade.IdentidadeMapa));
        }

        private bool Existe(IdentidadeMapa mapa)
        {
            lock (mapas)
                return mapas.ContainsKey(mapa);
        }

        private AvisosMapa Aviso(IdentidadeMapa mapa) => Existe(mapa) ? AvisosMapa.NenhumAviso : AvisosMapa.MapaNaoEncontrado;
    }
}
