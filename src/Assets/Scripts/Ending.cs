/*
 * Builds the ending credits. It loads localized lines from a message table, fills each credit text
 * and its name labels, assigns the cut-scene sprites, and runs a timed sequence that returns to
 * the title. Start must fill mMessages before any setText call, since every text is looked up
 * there by message id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class Ending : MonoBehaviour
{
    /// <summary>
    /// Message id to text, for the current language only.
    /// </summary>
    Dictionary<int, string> mMessages = new Dictionary<int, string>();

    void Start()
    {
        SequenceData sd = SequenceData.GetInstance();
        ELanguage lang = sd.getLanguage();

        // message取得
        TextAsset msg_data = Resources.Load("GameData/Message03") as TextAsset;
        List<string> lines = msg_data.text.Split('\n').ToList();
        lines.RemoveAt(0);      // 0.TextData ID
        lines.RemoveAt(0);      // 1. 
        // Columns 0 and 1 hold id and SE, so language value 0 reads column 2 and value 1 reads
        // column 3.
        int lang_column = (int)lang + 2;  // cf. Language
        foreach (string line in lines)
        {
            // '@' in the table stands for a line break; rows with fewer than three fields or an
            // empty id, such as blank lines, are skipped.
            List<string> word = line.Replace("@", "\n").Split(',').ToList();
            if (word.Count < 3 || word[0] == string.Empty) { continue; }
            // 0.Id, 1.SE, 2.メッセージ
            mMessages.Add(Util.SmartParse(word[0]), word[lang_column]);
        }

        //--- エンディング文
        setText(1, 102, 103);
        setText(2, 104, 105);
        setText(3, 106, 107);
        setText(4, 108, 103);
        setText(5, 109, 105);
        setText(6, 110, 111, 112);
        setText(7, 113, 114);
        setText(8, 113, 115);
        setText(9, 113, 116);
        setText(10, 113, 117);
        setText(11, 118, 119);
        setText(12, 120, 121);
        setText(13, 122, 123);

        // 末尾
        Util.GetComponentSafe<Text>("FinText").text = mMessages[124];

        StartCoroutine(seq_Ending());

        // カットシーン
        Image img = Util.GetComponentSafe<Image>("CS00");
        img.sprite = Resources.Load<Sprite>("CutScene/CS_00");
        img = Util.GetComponentSafe<Image>("CS01");
        img.sprite = Resources.Load<Sprite>("CutScene/CS_01");
        img = Util.GetComponentSafe<Image>("CS02");
        img.sprite = Resources.Load<Sprite>("CutScene/CS_02");
    }

    void setText(int text_id, int message_id, int name1, int name2 = -1)
    {
        // Objects carry a two-digit index, so text_id 1 finds "Text01"; the name labels are
        // children of that text object.
        Text txt = Util.GetComponentSafe<Text>(string.Format("Text{0:00}", text_id));
        txt.text = mMessages[message_id];
        Util.GetComponentSafe<Text>(txt.transform, "Name").text = mMessages[name1];
        // name2 defaults to -1, meaning the entry has only one name label.
        if (name2 >= 0)
        {
            Util.GetComponentSafe<Text>(txt.transform, "Name2").text = mMessages[name2];
        }
    }

    IEnumerator seq_Ending()
    {
        float base_time = Time.time;
        // Waits 228 seconds of game time or until C or A is pressed, whichever comes first.
        while (base_time + 228.0f > Time.time)
        {
            if (Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown(KeyCode.A))
            {
                break;
            }
            yield return null;
        }

        // With no _Master object found the ending stays on screen.
        Master master = Util.GetComponentSafe<Master>("_Master");
        if (master)
        {
            SequenceLoader sl = master.getLoader();
            // マスターのUIがフェードするようにタイトルに戻る
            sl.enterTitle();
        }
    }
}
