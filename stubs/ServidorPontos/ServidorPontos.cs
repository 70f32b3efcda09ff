// Stand-in for the game's score server, the servlet that ServerConnection calls. It listens on the loopback
// address and keeps in memory, per direction, each name's best lap time, replay and interval; it answers
// AddScore (POST), GetRank, GetReplay and GetStats from what it has been sent. It checks no signature.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public sealed class ServidorPontos
{
    sealed class Volta
    {
        public float tempo, intervalo;
        public byte[] replay;
    }

    readonly Dictionary<string, Dictionary<string, Volta>> direcoes = new Dictionary<string, Dictionary<string, Volta>>();
    readonly HttpListener ouvinte = new HttpListener();

    public static void Main(string[] args)
    {
        var porta = args.Length > 0 ? int.Parse(args[0]) : 8085;
        Iniciar(porta);
        Console.WriteLine("servidor de pontos em http://127.0.0.1:" + porta + "/score");
        Thread.Sleep(Timeout.Infinite);
    }

    public static ServidorPontos Iniciar(int porta)
    {
        var s = new ServidorPontos();
        s.ouvinte.Prefixes.Add("http://127.0.0.1:" + porta + "/");
        s.ouvinte.Start();
        new Thread(s.Atender) { IsBackground = true }.Start();
        return s;
    }

    public void Parar() => ouvinte.Close();

    void Atender()
    {
        while (ouvinte.IsListening)
        {
            HttpListenerContext c;
            try { c = ouvinte.GetContext(); }
            catch (Exception) { return; }
            byte[] resposta;
            lock (direcoes) resposta = Responder(c.Request);
            c.Response.ContentLength64 = resposta.Length;
            c.Response.OutputStream.Write(resposta, 0, resposta.Length);
            c.Response.Close();
        }
    }

    byte[] Responder(HttpListenerRequest pedido)
    {
        var q = pedido.QueryString;
        if (pedido.HttpMethod == "POST")
        {
            var corpo = new MemoryStream();
            pedido.InputStream.CopyTo(corpo);
            var voltas = Voltas(pedido.Headers["direction"]);
            var nome = pedido.Headers["name"];
            var tempo = float.Parse(pedido.Headers["score"], CultureInfo.InvariantCulture);
            if (!voltas.TryGetValue(nome, out var melhor) || tempo < melhor.tempo)
                voltas[nome] = new Volta { tempo = tempo, intervalo = float.Parse(pedido.Headers["replayInterval"], CultureInfo.InvariantCulture), replay = corpo.ToArray() };
            return Texto(Posicao(voltas, nome));
        }
        var direcao = Voltas(q["direction"]);
        if (q["GetRank"] != null)
            return Texto(string.Join(";", Ranking(direcao).Select(v => v.Key + ";" + v.Value.tempo.ToString(CultureInfo.InvariantCulture))));
        if (q["GetStats"] != null)
            return Texto(direcao.ContainsKey(q["name"]) ? Posicao(direcao, q["name"]) : "");
        if (q["GetReplay"] != null && direcao.TryGetValue(q["name"], out var volta))
            return BitConverter.GetBytes(volta.tempo).Concat(BitConverter.GetBytes(volta.intervalo)).Concat(volta.replay).ToArray();
        return new byte[0];
    }

    Dictionary<string, Volta> Voltas(string direcao)
    {
        direcao ??= "";
        if (!direcoes.TryGetValue(direcao, out var voltas)) direcoes[direcao] = voltas = new Dictionary<string, Volta>();
        return voltas;
    }

    static IEnumerable<KeyValuePair<string, Volta>> Ranking(Dictionary<string, Volta> voltas) => voltas.OrderBy(v => v.Value.tempo);

    /// <summary>"position;time" of the name in that direction's ranking, best first from 1.</summary>
    static string Posicao(Dictionary<string, Volta> voltas, string nome) =>
        (Ranking(voltas).ToList().FindIndex(v => v.Key == nome) + 1) + ";" + voltas[nome].tempo.ToString(CultureInfo.InvariantCulture);

    static byte[] Texto(string s) => Encoding.UTF8.GetBytes(s);
}
