/*
 * Plain record of one talk entry's type, speaker, emotion, message and value.
 */
using UnityEngine;

public class TalkData
{
    public int ID;
    public ETalkType TalkType;
    public int Side;
    public ETalkCharacter Character;
    public int Emotion;
    public int MessageID;
    public int Value;
}
