/*
 * Turns each line of standard input into calls on EngineHost or on scene objects found by name, so
 * game time moves only when a command runs frames. teclas, clique, digitar and stats run one frame
 * and rodar runs many, while eixo and escuro only set state for the frames to come. A bad number
 * or a missing argument prints comando inválido and the loop goes on; any other exception ends the
 * program.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the race: builds the "Prisma" scene, then plays the engine's part on the user's
/// commands, one a line, from standard input. Arguments: the player's name, and the score
/// server's address (optional).
/// </summary>
public static class Program
{
    const string Ajuda = @"comandos:
  eixo NOME VALOR     põe um eixo (Horizontal, Vertical, Turbo) entre -1 e 1
  teclas A,B,...      segura as teclas por um quadro (ex.: left ctrl,left alt,left shift,f)
  clique X Y          clica num ponto da tela e roda um quadro
  digitar TEXTO       digita no campo focado (\b apaga) e roda um quadro
  rodar SEGUNDOS      roda o jogo
  escuro 1|0          escurece ou clareia o carro (Car.SetShade)
  stats NOME          pede ao servidor as estatísticas do jogador
  mostrar             mostra o que o último quadro desenhou, o carro e o fantasma";

    public static void Main(string[] args)
    {
        Inicio.Preparar(args.Length > 0 ? args[0] : "jogador", args.Length > 1 ? args[1] : null);
        Console.WriteLine(Ajuda);
        string linha;
        while ((linha = Console.ReadLine()) != null)
        {
            // Splitting at the first space only keeps the spaces inside the rest, so teclas left
            // ctrl,f gives the keys left ctrl and f.
            var partes = linha.Trim().Split(' ', 2);
            var resto = partes.Length > 1 ? partes[1] : "";
            Console.WriteLine("> " + linha);
            try { Executar(partes[0], resto); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("comando inválido: " + linha); }
        }
    }

    /// <summary>
    /// Invariant culture, so a point is always the decimal separator whatever the machine's locale.
    /// </summary>
    static float Numero(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Executar(string comando, string resto)
    {
        var a = resto.Split(' ');
        switch (comando)
        {
            case "eixo": EngineHost.SetAxis(a[0], Numero(a[1])); break;
            // The keys stay held only through this one frame, which clears them at its end.
            case "teclas": EngineHost.HoldKeys(resto.Split(',')); EngineHost.Frame(); break;
            case "clique": EngineHost.Click(Numero(a[0]), Numero(a[1])); EngineHost.Frame(); break;
            case "digitar": EngineHost.Type(resto.Replace("\\b", "\b")); EngineHost.Frame(); break;
            // Seconds become whole frames: rodar 1.5 runs 90.
            case "rodar": EngineHost.Run(Numero(a[0])); break;
            case "escuro": ((Car)GameObject.Find("Prisma").GetComponent(typeof(Car))).SetShade(a[0] == "1"); break;
            case "stats":
                var carro = (MonoBehaviour)GameObject.Find("Prisma").GetComponent(typeof(ServerConnection));
                // StartCoroutine runs the routine to its first yield at once, and the frame below
                // resumes it unless it waits on an unfinished WWW; in that case the reply prints
                // only in a later frame, such as during rodar. The callback prints the error when
                // there is one, else the text.
                carro.StartCoroutine(ServerConnection.GetStats(resto, Track.dir, (texto, erro) => Console.WriteLine("stats: " + (erro ?? texto))));
                EngineHost.Frame();
                break;
            case "mostrar": Mostrar(); break;
            case "": break;
            default: Console.WriteLine(Ajuda); break;
        }
    }

    static void Mostrar()
    {
        Console.WriteLine($"cena {EngineHost.LoadedScene}, estado {Globais.estado}, tempo {Time.time.ToString("F2", CultureInfo.InvariantCulture)} s");
        // Only drawings with x ≥ 0 and some opacity are listed; empty text shows the style
        // instead, and alpha is shown only when it is below 1.
        foreach (var d in EngineHost.Drawing.Where(d => d.Rect.x >= 0 && d.Alpha > 0))
            Console.WriteLine($"  {d.Kind} {d.Rect} {(d.Text != "" ? d.Text : "<" + d.Style + ">")}{(d.Alpha < 1 ? " alfa " + d.Alpha.ToString("F2", CultureInfo.InvariantCulture) : "")}");
        var prisma = GameObject.Find("Prisma");
        if (prisma == null) return;
        Console.WriteLine($"  carro em {prisma.transform.position}, velocidade {prisma.rigidbody.velocity.magnitude.ToString("F2", CultureInfo.InvariantCulture)}, turbo {Globais.turbo.ToString("F1", CultureInfo.InvariantCulture)}");
        var blur = (MotionBlur)GameObject.Find("Main Camera").GetComponent("MotionBlur");
        Console.WriteLine($"  carroceria {GameObject.Find("Graphics/BodyCor").renderer.material.color}, janelas {GameObject.Find("Graphics/BodyJanelas").renderer.material.color}, luz de freio {(GameObject.Find("Graphics/BodyAdd").renderer.enabled ? "acesa" : "apagada")}, rodas da frente a {GameObject.Find("FL Wheel").transform.localEulerAngles.y.ToString("F1", CultureInfo.InvariantCulture)}°, borrão {(blur.enabled ? blur.blurAmount.ToString(CultureInfo.InvariantCulture) : "desligado")}");
        Console.WriteLine($"  fantasma em {GameObject.Find("Fantasma").transform.position}, câmera do caminho em {GameObject.Find("Camera Caminho").transform.position}");
    }
}
