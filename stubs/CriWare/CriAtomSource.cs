// Stand-in for CRI ADX2's CriAtomSource and its player: Play/Stop mark which cue is sounding, on UnityEngine.Time.
using UnityEngine;

public class CriAtomSource : MonoBehaviour {
  public string cueName = "";
  public float volume = 1f;
  public float pitch;
  public bool loop;

  [System.NonSerialized] CriAtomExPlayer mPlayer;
  [System.NonSerialized] bool playing;
  [System.NonSerialized] float startTime;

  public CriAtomExPlayer player => mPlayer ??= new CriAtomExPlayer(this);

  internal bool isPlaying => playing && enabled && gameObject.activeInHierarchy && (loop || Time.time - startTime < 1f);

  public CriAtomExPlayback Play() {
    playing = true;
    startTime = Time.time;
    CriAtom.started.Remove(this);
    CriAtom.started.Add(this);
    return new CriAtomExPlayback();
  }

  public void Stop() { playing = false; CriAtom.started.Remove(this); }

  void OnDisable() => Stop();
  void OnDestroy() => Stop();
}

public sealed class CriAtomExPlayer {
  readonly CriAtomSource source;
  internal CriAtomExPlayer(CriAtomSource source) { this.source = source; }
  public void Stop() => source.Stop();
  public void SetStartTime(long startTimeMs) { }
  public void SetEnvelopeReleaseTime(float releaseTimeMs) { }
}

public struct CriAtomExPlayback { }
