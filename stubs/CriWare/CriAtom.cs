// Stand-in for CRI ADX2's CriAtom statics: cue sheets and category volumes kept in memory, plus the playing cues for `screen`.
using System.Collections.Generic;
using System.Linq;

public static class CriAtom {
  static readonly List<CriAtomCueSheet> sheets = new List<CriAtomCueSheet>();
  static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
  internal static readonly List<CriAtomSource> started = new List<CriAtomSource>();

  /// <summary>
  /// The binder is ignored and no ACB or AWB file is read, unlike the CRI plugin, which loads them;
  /// here the sheet only records its names.
  /// </summary>
  public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile, CriFsBinder binder = null) {
    CriAtomCueSheet s = sheets.Find(x => x.name == name);
    if (s == null) sheets.Add(s = new CriAtomCueSheet(name, acbFile, awbFile));
    return s;
  }
  public static void RemoveCueSheet(string name) => sheets.RemoveAll(x => x.name == name);
  public static void SetCategoryVolume(string name, float volume) => volumes[name] = volume;

  public static IList<string> PlayingCues() {
    started.RemoveAll(s => s == null || !s.isPlaying);
    return started.Select(s => s.cueName).ToList();
  }
  public static IList<string> CueSheets() => sheets.Select(s => s.name).ToList();
  public static void ResetHost() { sheets.Clear(); volumes.Clear(); started.Clear(); }
}

public sealed class CriAtomCueSheet {
  public string name;
  public string acbFile;
  public string awbFile;
  internal CriAtomCueSheet(string name, string acbFile, string awbFile) { this.name = name; this.acbFile = acbFile; this.awbFile = awbFile; }
}

public sealed class CriFsBinder { }
