using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What a player does in the race, one test each, through the "Prisma" scene and the engine loop, as a user plays it.</summary>
public class CorridaTestes
{
    [Fact]
    public void ContagemEscureceConta3_2_1_EVaiSoltandoOCarroNoFim()
    {
        Jogo.Iniciar();
        EngineHost.SetAxis("Vertical", 1);
        var vistos = new List<string>();
        var alfasDoHud = new List<float>();
        for (int i = 0; i < 6 * 60; i++)
        {
            EngineHost.Frame();
            foreach (var d in EngineHost.Drawing.Where(d => d.Text.StartsWith("img") && d.Text != "imgMancha"))
                if (vistos.LastOrDefault() != d.Text) vistos.Add(d.Text);
            alfasDoHud.AddRange(EngineHost.Drawing.Where(d => d.Text == "Atual").Select(d => d.Alpha));
            if (Globais.estado != Globais.PLAY) Assert.Equal(Vector3.zero, Jogo.Carro.transform.position);
        }
        Assert.Equal(new[] { "imgPreta", "img3", "img2", "img1", "imgAcelera" }, vistos);
        Assert.Contains(alfasDoHud, a => a > 0 && a < 1);
        Assert.Equal(1, alfasDoHud.Last());
        Assert.Equal(Globais.PLAY, Globais.estado);
        Assert.False(Jogo.Carro.rigidbody.isKinematic);
    }

    [Fact]
    public void AceleraVaiPelaDirecaoDasRodasERéAcendeALuzDeFreio()
    {
        Jogo.Largar();
        Assert.Equal(Globais.prismaColor, GameObject.Find("Graphics/BodyCor").renderer.material.color);
        EngineHost.SetAxis("Vertical", 1);
        EngineHost.Run(1);
        var frente = Jogo.Carro.transform.position;
        Assert.True(frente.z > 3 && frente.x == 0);
        Assert.Equal(Jogo.Carro.rigidbody.velocity.z, Jogo.Script<Wheel>("BL Wheel").speed, 3);
        Assert.True(Jogo.Carro.audio.pitch > 0.6f);
        Assert.False(GameObject.Find("Graphics/BodyAdd").renderer.enabled);

        EngineHost.SetAxis("Horizontal", 1);
        EngineHost.Run(0.5f);
        Assert.InRange(Jogo.Objeto("FL Wheel").localEulerAngles.y, 1, 89);
        Assert.True(Jogo.Carro.transform.position.x > 0.5f);

        EngineHost.SetAxis("Horizontal", 0);
        EngineHost.SetAxis("Vertical", -1);
        EngineHost.Run(3);
        Assert.True(Jogo.Carro.transform.position.z < frente.z);
        Assert.True(GameObject.Find("Graphics/BodyAdd").renderer.enabled);
    }

    [Fact]
    public void TurboGastaCargaTocaNitroUmaVezBorraEOMedidorAcompanha()
    {
        Jogo.Largar();
        var car = Jogo.Script<Car>("Prisma");
        var blur = Jogo.Script<MotionBlur>("Main Camera");
        EngineHost.SetAxis("Vertical", 1);
        EngineHost.SetAxis("Turbo", 1);
        EngineHost.Run(0.2f);
        Assert.Equal(3, car.motorInput);
        Assert.Equal(99, Globais.turbo, 3);
        Assert.Equal(new[] { "Nitro" }, EngineHost.Played.Where(s => s == "Nitro"));
        Assert.Equal(0.8f, blur.blurAmount);
        Assert.Equal(Globais.turbo * 2.56f - 52, EngineHost.Drawing.Single(d => d.Text.StartsWith("pontaFogo")).Rect.x, 3);

        EngineHost.SetAxis("Turbo", 0);
        EngineHost.Run(0.1f);
        Assert.Equal(0.3f, blur.blurAmount);
        Assert.Equal(99, Globais.turbo, 3);

        // Crossing the finish line starts a lap, which fills the turbo again.
        Jogo.Dirigir(1, () => Jogo.Carro.transform.position.z > 4);
        Assert.Equal(Globais.turboMax, Globais.turbo);
    }

    [Fact]
    public void EscuroEsmaeceOCarroParaCinzaEVolta()
    {
        Jogo.Largar();
        var car = Jogo.Script<Car>("Prisma");
        car.SetShade(true);
        EngineHost.Run(0.5f);
        foreach (var parte in new[] { "Graphics/BodyJanelas", "Graphics/BodyPlaca", "Graphics/BodyReflexivo", "FL Wheel/Graphic/Wheel" })
            Assert.Equal(new Color(0.4f, 0.4f, 0.4f, 1), GameObject.Find(parte).renderer.material.color);
        Assert.Equal(Globais.prismaColor * new Color(0.4f, 0.4f, 0.4f, 1), GameObject.Find("Graphics/BodyCor").renderer.material.color);
        car.SetShade(false);
        EngineHost.Run(0.5f);
        Assert.Equal(1, GameObject.Find("Graphics/BodyJanelas").renderer.material.color.r);
        Assert.Equal(Globais.prismaColor, GameObject.Find("Graphics/BodyCor").renderer.material.color);
    }

    [Fact]
    public void CameraOlhaParaOCarroACadaQuadro()
    {
        Jogo.Largar();
        EngineHost.SetAxis("Vertical", 1);
        EngineHost.SetAxis("Horizontal", -1);
        EngineHost.Run(1);
        var camera = Jogo.Objeto("Main Camera");
        Assert.True(Vector3.Dot(camera.forward, (Jogo.Carro.transform.position - camera.position).normalized) > 0.999f);
    }

    [Fact]
    public void CameraDoCaminhoAndaPelaCurvaDosPontosDaMalha()
    {
        Jogo.Iniciar();
        var voo = Jogo.Objeto("Camera Caminho");
        var posicoes = new List<Vector3>();
        for (int i = 0; i < 8; i++)
        {
            EngineHost.Run(0.5f);
            posicoes.Add(voo.position);
        }
        var centro = Jogo.Objeto("Caminho").position;
        foreach (var p in posicoes)
        {
            Assert.Equal(10, p.y, 3);
            Assert.InRange(new Vector3(p.x - centro.x, 0, p.z - centro.z).magnitude, 30 * 0.86f, 30.01f);
        }
        Assert.Equal(8, posicoes.Distinct().Count());
        Assert.True((voo.rotation * Vector3.up).y > 0.99f);
    }

    [Fact]
    public void VoltaMostraTempoAnteriorEMelhorERecomecaAGravar()
    {
        Jogo.Largar();
        Jogo.Volta();
        var tempo = Jogo.Em(707, 53);
        Assert.NotEqual("00:00.000", tempo);
        Assert.Equal(tempo, Jogo.Em(707, 33));
        Assert.Equal(tempo, Jogo.Em(300, 40));
        Assert.True(Jogo.Script<Recorder>("Prisma").totalTime < 0.5f);
    }

    [Fact]
    public void VoltaMaisRapidaViraFantasmaQueSegueAsAmostrasNaVoltaSeguinte()
    {
        Jogo.Largar();
        Jogo.Volta();
        Assert.Equal("ana", Globais.ghostName);
        Assert.Equal(Jogo.Em(707, 53), Jogo.Em(707, 13));
        EngineHost.Run(1);
        var z = Jogo.Objeto("Fantasma").position.z;
        var amostras = Globais.ghostReplay.Select(a => a.p.z).ToList();
        Assert.Contains(Enumerable.Range(0, amostras.Count - 1), k => z > amostras[k] && z < amostras[k + 1]);

        // The next lap is compared with the ghost's time.
        Jogo.Volta();
        var diferenca = Jogo.Em(395, 80);
        Assert.Matches(@"^[+-]\d\d:\d\d\.\d\d\d$", diferenca);
    }

    [Fact]
    public void BotoesDoHudInicioReiniciarBorraoETelaCheia()
    {
        Jogo.Largar();
        EngineHost.Click(700, 560);
        EngineHost.Frame();
        Assert.False(Jogo.Script<MotionBlur>("Main Camera").enabled);

        EngineHost.Click(730, 560);
        EngineHost.Frame();
        Assert.Equal(2, EngineHost.Loads);
        EngineHost.Run(6);
        Assert.False(Jogo.Script<MotionBlur>("Main Camera").enabled);
        EngineHost.Click(700, 560);
        EngineHost.Frame();
        Assert.True(Jogo.Script<MotionBlur>("Main Camera").enabled);

        EngineHost.Click(670, 560);
        EngineHost.Frame();
        Assert.Equal((1280, 720, true), (Screen.width, Screen.height, Screen.fullScreen));
        EngineHost.Click(1280 - 130, 720 - 40);
        EngineHost.Frame();
        Assert.Equal((800, 600, false), (Screen.width, Screen.height, Screen.fullScreen));

        EngineHost.Click(765, 565);
        EngineHost.Frame();
        Assert.Equal("Menu", EngineHost.LoadedScene);
        Assert.Null(GameObject.Find("Prisma"));
    }

    [Fact]
    public void CtrlAltShiftFMostraEEscondeOsQuadrosPorSegundo()
    {
        Jogo.Largar();
        EngineHost.HoldKeys("left ctrl", "left alt", "left shift", "f");
        EngineHost.Frame();
        Assert.Contains(EngineHost.Drawing, d => d.Text.EndsWith(" FPS"));
        EngineHost.HoldKeys("left ctrl", "left alt", "left shift", "f");
        EngineHost.Frame();
        Assert.Contains(EngineHost.Drawing, d => d.Text.EndsWith(" FPS"));
        EngineHost.Frame();
        EngineHost.HoldKeys("right cmd", "right alt", "right shift", "f");
        EngineHost.Frame();
        Assert.DoesNotContain(EngineHost.Drawing, d => d.Text.EndsWith(" FPS"));
    }

    [Fact]
    public void CairNaAguaRecarregaPrisma()
    {
        Jogo.Largar();
        EngineHost.SetAxis("Horizontal", -1);
        Jogo.Dirigir(1, () => EngineHost.Loads == 2);
        Assert.Equal("Prisma", EngineHost.LoadedScene);
        Assert.Equal(Vector3.zero, Jogo.Carro.transform.position);
    }

    [Fact]
    public void PresoNoMuroComRodasGirandoRecarregaPrisma()
    {
        Jogo.Largar();
        EngineHost.Run(3);
        Assert.Equal(1, EngineHost.Loads);
        EngineHost.SetAxis("Horizontal", 1);
        Jogo.Dirigir(1, () => Jogo.Carro.transform.position.x > 6);
        EngineHost.Run(1.5f);
        Assert.Equal(1, EngineHost.Loads);
        Assert.Equal(Vector3.zero, Jogo.Carro.rigidbody.velocity);
        EngineHost.Run(1);
        Assert.Equal(2, EngineHost.Loads);
    }

    [Fact]
    public void BaterNumaCaixaTocaOSomSecoEAcordaACaixa()
    {
        Jogo.Largar();
        Jogo.Dirigir(1, () => Jogo.Carro.transform.position.z > 72);
        Assert.Contains("Seco", EngineHost.Played);
        Assert.DoesNotContain("Metal", EngineHost.Played);
        Assert.False(GameObject.Find("Caixa").rigidbody.IsSleeping());
    }

    [Fact]
    public void ObjetosQuebraveisViramCorposDormindoComAMassaDaEtiqueta()
    {
        Jogo.Iniciar();
        EngineHost.Frame();
        var q = Jogo.Script<Quebravel>("Quebraveis");
        var massas = new Dictionary<string, float>
        {
            ["Grade"] = q.massaDaGrade, ["Caixa"] = q.massaDaCaixa, ["Cone"] = q.massaDoCone, ["Cavalete"] = q.massaDoCavalete,
            ["Outdoor"] = q.massaDoOutdoor, ["PlacaDirecao"] = q.massaDaPlacaDirecao, ["PlacaOutra"] = q.massaDaPlacaOutra,
            ["PlacaRua"] = q.massaDaPlacaRua, ["Semaforo"] = q.massaDoSemaforo, ["Pedra"] = q.massaDaPedra, ["PosteLuz"] = q.massaDoPosteLuz,
        };
        foreach (var (etiqueta, massa) in massas)
        {
            var objeto = GameObject.FindGameObjectsWithTag(etiqueta).Single();
            Assert.Equal(massa, objeto.rigidbody.mass);
            Assert.True(objeto.rigidbody.IsSleeping());
            Assert.True(((MeshCollider)objeto.collider).convex);
            Assert.Same(q.physicMaterial, objeto.collider.sharedMaterial);
        }
        Assert.Equal(15, GameObject.Find("Pedra").rigidbody.mass);
    }

    [Fact]
    public void SemColisaoPerdeOColisorEColisaoTriggerViraGatilho()
    {
        Jogo.Iniciar();
        EngineHost.Frame();
        Assert.Null(GameObject.Find("Arbusto").collider);
        Assert.True(GameObject.Find("Placa").collider.isTrigger);
    }

    [Fact]
    public void PontesBalancamAte012EVoltamAZeroEspelhadas()
    {
        Jogo.Iniciar();
        EngineHost.Run(0.1f);
        float maximo = 0, minimoDepois = 1;
        for (int i = 0; i < 10 * 60; i++)
        {
            EngineHost.Frame();
            float x = Jogo.Objeto("Ponte02").rotation.x;
            Assert.Equal(-x, Jogo.Objeto("Ponte01").rotation.x);
            if (maximo > 0.119f) minimoDepois = System.Math.Min(minimoDepois, x);
            maximo = System.Math.Max(maximo, x);
        }
        Assert.InRange(maximo, 0.119f, 0.12f);
        Assert.InRange(minimoDepois, 0, 0.001f);
    }

    [Fact]
    public void SombraSegueAPosicaoEOGiroDoCarro()
    {
        Jogo.Largar();
        Jogo.Carro.transform.rotation = Quaternion.Euler(0, 30, 0);
        EngineHost.SetAxis("Vertical", 1);
        EngineHost.Run(0.5f);
        var sombra = Jogo.Objeto("Sombra");
        Assert.Equal(Jogo.Carro.transform.position, sombra.position);
        Assert.Equal(30, sombra.eulerAngles.y, 2);
    }
}
