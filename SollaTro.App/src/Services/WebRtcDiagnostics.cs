/*
 * Writes WebRTC connection events to AppLog under one source type. Each message is prefixed with
 * "WebRTC " and written as key=value pairs, so the phases of one machine can be followed by its
 * id.
 */
using System;
using SollaTro.App.ViewModels.Main.Machine;
using SollaTro.Core.Common;

namespace SollaTro.App.Services;

    /// <summary>
    /// One line per WebRTC connect phase, so a failure shows whether the viewer dialled,
    /// whether the agent answered, and where the ICE transition stopped. Everything lands in
    /// the normal log.
    /// </summary>
    public static class WebRtcDiagnostics
    {
        static readonly Type Source = typeof(WebRtcDiagnostics);

        public static void Info(string message)
        {
            AppLog.Info(Source, "WebRTC " + message);
        }

        public static void Warn(string message, Exception? ex = null)
        {
            AppLog.Warn(Source, "WebRTC " + message, ex);
        }

        public static void Error(string message, Exception? ex = null)
        {
            AppLog.Error(Source, "WebRTC " + message, ex);
        }

        /// <summary>
        /// Null RdpFallback fields print as empty text, so a connection without a fallback logs
        /// "rdpFallback=:".
        /// </summary>
        public static void SessionCreated(RemoteDesktopConnectionInfo connection)
        {
            Info(
                $"session ready machine={connection.MachineId} address={connection.Host}:{connection.Port} " +
                $"sessionId={connection.WebRtcSessionId} protocol={connection.Protocol} " +
                $"rdpFallback={connection.RdpFallback?.Host}:{connection.RdpFallback?.Port}");
        }

        public static void Offer(long machineId, int sdpLength)
        {
            // Only the length of the SDP is logged, never its text.
            Info($"offer machine={machineId} sdpChars={sdpLength}");
        }

        public static void Answer(long machineId, bool ok, int sdpLength, int candidateCount)
        {
            Info($"answer machine={machineId} ok={ok} sdpChars={sdpLength} remoteCandidates={candidateCount}");
        }

        public static void LocalCandidates(long machineId, int count)
        {
            Info($"local candidates machine={machineId} count={count}");
        }

        public static void Ice(long machineId, string state)
        {
            Info($"ice machine={machineId} state={state}");
        }

        /// <summary>
        /// This is the only phase helper logged as a warning; the others are logged as info.
        /// </summary>
        public static void Fallback(long machineId, string reason)
        {
            Warn($"fallback to RDP machine={machineId} reason={reason}");
        }
    }
