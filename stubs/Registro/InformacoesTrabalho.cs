// Stand-in for the terminal registry's job information: planned shapes, serialized for a job per application and read back.
using System.Text.Json.Serialization;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados
{
    public enum ColunaSelecionada
    {
        Coluna0,
        Coluna1,
        Coluna2,
        Coluna3,
        Coluna4,
        Coluna5,
        ColunaNaoSelecionada = Coluna0,
        Coluna1Selecionada = Coluna1,
        Coluna2Selecionada = Coluna2,
        Coluna3Selecionada = Coluna3,
        Coluna4Selecionada = Coluna4,
        Coluna5Selecionada = Coluna5
    }

    public sealed class ShapePoligono
    {
        public ShapePoligono()
        {
        }

        public ShapePoligono(GeoPolygon2D poligono, float coluna1, float coluna2, float coluna3, float coluna4, float coluna5) =>
            (Poligono, Coluna1, Coluna2, Coluna3, Coluna4, Coluna5) = (poligono, coluna1, coluna2, coluna3, coluna4, coluna5);

        public GeoPolygon2D Poligono { get; set; } = new(new GeoPolyLine2D([]));
        public float Coluna1 { get; set; }
        public float Coluna2 { get; set; }
        public float Coluna3 { get; set; }
        public float Coluna4 { get; set; }
        public float Coluna5 { get; set; }
    }

    public abstract class InformacaoShape
    {
        public bool Visivel { get; set; }

        [JsonIgnore]
        public LegendWithPaint? Legenda { get; set; }
    }

    public sealed class InformacaoShapePoligono : InformacaoShape
    {
        public List<ShapePoligono> Poligonos { get; set; } = [];
        public ColunaSelecionada Coluna { get; set; } = ColunaSelecionada.Coluna1;
        public string NomeColuna1 { get; set; } = string.Empty;
        public string NomeColuna2 { get; set; } = string.Empty;
        public string NomeColuna3 { get; set; } = string.Empty;
        public string NomeColuna4 { get; set; } = string.Empty;
        public string NomeColuna5 { get; set; } = string.Empty;
    }

    public sealed record InformacaoComTresShapesPoligono(InformacaoShapePoligono ShapePoligono1, InformacaoShapePoligono ShapePoligono2,
        InformacaoShapePoligono ShapePoligono3);

    public sealed class InformacaoShapeLinha : InformacaoShape;

    public sealed class InformacaoShapePonto : InformacaoShape;
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos
{
    using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;

    public static class CodigosInformacaoTrabalho
    {
        public static int Codigo(Type tipo) => tipo == typeof(InformacaoShapePoligono) ? 6 : tipo == typeof(InformacaoShapeLinha) ? 7 : tipo == typeof(InformacaoComTresShapesPoligono) ? 9 : 8;
    }

    public sealed record ObterInformacaoSerializada<T>(IdentidadeDispositivo Solicitante, T Informacao)
        : Message<Result<InformacaoSerializada, AvisosTrabalho>>;

    public sealed record ObterInformacaoTrabalho<T>(IdentidadeDispositivo Solicitante, InformacaoSerializada InformacaoSerializada)
        : Message<Result<T, AvisosTrabalho>>;
}
