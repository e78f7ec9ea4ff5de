// Stand-in for CRI ADX2's CriAtomSource and its player: Play/Stop mark which cue is sounding (from the player's start time, until its release ends), on UnityEngine.Time.
using UnityEngine;

public class CriAtomSource : MonoBehaviour {
  public string cueName = "";
  public float volume = 1f;
  public float pitch;
  public bool loop;

  [System.NonSerialized] CriAtomExPlayer mPlayer;
  [System.NonSerialized] bool playing;
  [System.NonSerialized] float startTime;
  [System.NonSerialized] float releaseEnd = -1f;

  public CriAtomExPlayer player => mPlayer ??= new CriAtomExPlayer(this);

  // ループしない音は1秒で終わる。止めた音もリリースの間は鳴っている
  bool sounding => playing && (loop || Time.time - startTime < 1f);
  internal bool isPlaying => enabled && gameObject.activeInHierarchy && (sounding || Time.time < releaseEnd);

  public CriAtomExPlayback Play() {
    playing = true;
    startTime = Time.time - player.startTimeMs / 1000f;
    releaseEnd = -1f;
    CriAtom.started.Remove(this);
    CriAtom.started.Add(this);
    // Play returns an empty playback handle in this stub, whereas in CRI ADX2 the returned
    // CriAtomExPlayback carries an id for controlling that one playback.
    return new CriAtomExPlayback();
  }

  public void Stop() {
    if (sounding) releaseEnd = Time.time + player.releaseTimeMs / 1000f;
    playing = false;
  }

  void OnDisable() => Stop();
  void OnDestroy() => Stop();
}

public sealed class CriAtomExPlayer {
  readonly CriAtomSource source;
  internal long startTimeMs;
  internal float releaseTimeMs;
  internal CriAtomExPlayer(CriAtomSource source) { this.source = source; }
  public void Stop() => source.Stop();
  public void SetStartTime(long startTimeMs) => this.startTimeMs = startTimeMs;
  public void SetEnvelopeReleaseTime(float releaseTimeMs) => this.releaseTimeMs = releaseTimeMs;
}

public struct CriAtomExPlayback { }
