/*
 * Plain data holder with three public string fields, JP, EN and FR.
 */
using UnityEngine;

class ConfigText {
    public string JP;
    public string EN;
    public string FR;
};
