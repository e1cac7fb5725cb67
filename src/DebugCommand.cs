/*
 * Builds a text report of the local player's Offliner state, writes it to offliner_debug.txt in
 * the BepInEx root, and echoes only its first line to the console. It reads the level and stage
 * from OfflinerAvatar. It then inspects the main camera, the player's head, a child named
 * Offliner_HeadGlow and every child whose name starts with MistEffect.AuraPrefix, listing their
 * renderers, lights and particle systems. Describe formats one renderer, including whether the
 * main camera's culling mask covers its layer.
 */
using System.IO;
using System.Linq;
using System.Text;
using Offliner.Effects;
using UnityEngine;

namespace Offliner
{
    internal class DebugCommand : CheatCommand
    {
        public override string Name => "offliner_debug";
        public override string Help => "offliner_debug - report effect state, writes BepInEx/offliner_debug.txt";

        protected override void RunCheat(string[] args)
        {
            var player = Player.m_localPlayer;
            // Null both when there is no local player and when the player lacks the avatar
            // component that PlayerAwakePatch adds, so either case stops here before any report is
            // written.
            var avatar = player != null ? player.GetComponent<OfflinerAvatar>() : null;
            if (avatar == null)
            {
                Console.instance.Print("offliner_debug: no local player.");
                return;
            }

            var report = new StringBuilder();
            // Camera.main may be null; each camera field below then falls back to "none", 0 or
            // Vector3.zero rather than stopping the report.
            var camera = Camera.main;
            var stage = avatar.Stage;
            report.AppendLine(string.Format("level {0:F2} | tint {1:F2} groans {2} eyes {3} mist {4} draugr {5}",
                avatar.Level, stage.Tint, stage.Groans, stage.Eyes, stage.Mist, stage.Draugr));
            report.AppendLine(string.Format("camera '{0}' cullingMask {1:X8} pos {2}",
                camera != null ? camera.name : "none",
                camera != null ? camera.cullingMask : 0,
                camera != null ? camera.transform.position : Vector3.zero));

            // Priv.Head reads the private head transform through a field reference; a null head
            // prints "null" here and "?" for the glow offset.
            var head = Priv.Head(player);
            report.AppendLine(string.Format("player pos {0} head {1}",
                player.transform.position,
                head != null ? head.position.ToString("F3") : "null"));

            // Searching with includeInactive true finds the glow even while it is hidden, so
            // activeInHierarchy in the report tells hidden apart from missing.
            var glow = player.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "Offliner_HeadGlow");
            report.AppendLine();
            if (glow == null)
            {
                report.AppendLine("HEAD GLOW: none");
            }
            else
            {
                report.AppendLine(string.Format("HEAD GLOW: pos {0:F3} (from head {1}) lossyScale {2:F4} active {3}",
                    glow.position,
                    head != null ? (glow.position - head.position).ToString("F3") : "?",
                    glow.lossyScale,
                    glow.gameObject.activeInHierarchy));

                foreach (var renderer in glow.GetComponentsInChildren<Renderer>(true))
                {
                    Describe(report, renderer, camera);
                }

                foreach (var light in glow.GetComponentsInChildren<Light>(true))
                {
                    report.AppendLine(string.Format("  light range {0} intensity {1} enabled {2} renderMode {3}",
                        light.range, light.intensity, light.enabled, light.renderMode));
                }
            }

            var auras = player.GetComponentsInChildren<Transform>(true)
                .Where(t => t.name.StartsWith(MistEffect.AuraPrefix))
                .ToArray();
            report.AppendLine();
            report.AppendLine(auras.Length == 0 ? "AURA: none" : string.Format("AURA: {0} effect(s)", auras.Length));
            foreach (var aura in auras)
            {
                report.AppendLine(string.Format(" '{0}' on '{1}' pos from player {2:F3} lossyScale {3:F3} active {4}",
                    aura.name,
                    aura.parent != null ? aura.parent.name : null,
                    aura.position - player.transform.position,
                    aura.lossyScale,
                    aura.gameObject.activeInHierarchy));

                foreach (var particles in aura.GetComponentsInChildren<ParticleSystem>(true))
                {
                    var main = particles.main;
                    var shape = particles.shape;
                    var shapeText = shape.enabled
                        ? shape.shapeType + " mesh " + (shape.skinnedMeshRenderer != null ? shape.skinnedMeshRenderer.name : "-")
                        : "off";
                    // Only the constant part of each start size and lifetime curve is printed.
                    report.AppendLine(
                        string.Format("  ps '{0}' playing {1} count {2} maxParticles {3} loop {4} ",
                            particles.name, particles.isPlaying, particles.particleCount, main.maxParticles, main.loop) +
                        string.Format("space {0} scaling {1} shape {2} ", main.simulationSpace, main.scalingMode, shapeText) +
                        string.Format("startSize {0:F2} startLifetime {1:F2}", main.startSize.constant, main.startLifetime.constant));
                }

                foreach (var renderer in aura.GetComponentsInChildren<Renderer>(true))
                {
                    Describe(report, renderer, camera);
                }
            }

            // The file is overwritten on each run, so it holds only the latest report.
            var path = Path.Combine(BepInEx.Paths.BepInExRootPath, "offliner_debug.txt");
            File.WriteAllText(path, report.ToString());
            // The first report line is the level and stage summary, so the console shows that and
            // the file path while the rest stays in the file.
            Console.instance.Print(report.ToString().Split('\n')[0]);
            Console.instance.Print("Details written to " + path);
        }

        private static void Describe(StringBuilder sb, Renderer r, Camera cam)
        {
            // sharedMaterial is read rather than material, so describing a renderer does not give
            // it its own material copy.
            var material = r.sharedMaterial;
            var layer = r.gameObject.layer;
            // Shift binds tighter than &, so this tests the layer's bit: layer 9 gives 1 << 9 =
            // 0x200, and the layer counts as seen only if that bit is set in cullingMask.
            var cameraSeesLayer = cam != null && (cam.cullingMask & 1 << layer) != 0;
            sb.AppendLine(
                string.Format("  renderer '{0}' {1} enabled {2} visible {3} layer {4}({5}) ",
                    r.name, r.GetType().Name, r.enabled, r.isVisible, layer, LayerMask.LayerToName(layer)) +
                string.Format("cameraSeesLayer {0} bounds {1:F2} size {2:F3} ", cameraSeesLayer, r.bounds.center, r.bounds.size) +
                string.Format("shader '{0}' color {1} queue {2}",
                    material != null && material.shader != null ? material.shader.name : "none",
                    material != null && material.HasProperty("_Color") ? material.color.ToString() : "-",
                    material != null ? material.renderQueue : 0));
        }
    }
}
