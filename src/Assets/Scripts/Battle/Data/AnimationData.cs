/*
 * Parses a comma-separated text resource into frame records and returns them by list position;
 * load must run before get, and each further load appends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq; // Required for ToList

public class AnimationData
{
    List<AnimFrameData> mFrameData = new List<AnimFrameData>();
    public AnimationData()
	{ }

public void load(string path)
{
    TextAsset _load = Resources.Load("AnimationData/" + path) as TextAsset;
    List<string> _list = _load.text.Split('\n').ToList();
    _list.RemoveAt(0); // Remove first two entries.
    _list.RemoveAt(0);

    foreach (string i in _list)
    {
        List<string> _track_data = i.Split(',').ToList();
        // Rows with under six fields, such as a blank last line, are skipped; column 1 is never
        // read.
        if (_track_data.Count < 6)
            continue;
        AnimFrameData _data = new AnimFrameData();
        _data.ID = Util.SmartParse(_track_data[0]);
        _data.Frame = Util.SmartParse(_track_data[2]);
        _data.x_offset = Util.SmartParse(_track_data[3]);
        _data.y_offset = Util.SmartParse(_track_data[4]);
        _data.Jump = Util.SmartParse(_track_data[5]);
        mFrameData.Add(_data);
    }
}
		
	/// <summary>
	/// Index is list position, not the ID field.
	/// </summary>
	public AnimFrameData get(int id)
	{ return mFrameData[id]; }
}
