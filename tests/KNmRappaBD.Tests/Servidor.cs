/*
 * Runs the test application server as a child process under mono on a free loopback port, and
 * hands out KNmRappa clients pointed at that port. The constructor picks the port and then calls
 * Inicia, which starts the process and blocks until the process prints that it is listening.
 * Detiene kills the process, and a later Inicia starts a new one on the same port. Each line the
 * process prints is added to Salida, which readers must lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KNmRappaBD.Tests
{
    /// <summary>
    /// El servidor de aplicaciones de stubs/KNmRappaServer, en su propio proceso
    /// </summary>
    public sealed class Servidor : IDisposable
    {
        public readonly string Puerto;
        public readonly List<string> Salida = new List<string>();
        private Process proceso;

        public Servidor()
        {
            // Port 0 makes the system assign a free port. The listener is stopped at once so that
            // the server process can bind to that port.
            TcpListener escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            Puerto = ((IPEndPoint)escucha.LocalEndpoint).Port.ToString();
            escucha.Stop();
            Inicia();
        }

        public void Inicia()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KNmRappaServer.exe");
            proceso = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + Puerto) { UseShellExecute = false, RedirectStandardOutput = true } };
            ManualResetEventSlim escuchando = new ManualResetEventSlim();
            proceso.OutputDataReceived += (s, e) =>
            {
                lock (Salida) { Salida.Add(e.Data); }
                if (e.Data != null && e.Data.StartsWith("Escuchando")) escuchando.Set();
            };
            proceso.Start();
            proceso.BeginOutputReadLine();
            if (!escuchando.Wait(30000)) throw new TimeoutException("KNmRappaServer no escucha en " + Puerto);
        }

        public void Detiene()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        public KNmRappa Conecta()
        {
            KNmRappa rappa = new KNmRappa();
            rappa.Set_Appserver("localhost", Puerto);
            return rappa;
        }

        public void Dispose()
        {
            if (!proceso.HasExited) Detiene();
        }
    }
}
