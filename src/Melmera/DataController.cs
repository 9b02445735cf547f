/*
 * Declares contracts for saving and loading data and for converting to and from JSON, plus save
 * locations.
 */
using UnityEngine;
using Melmera;

public interface ILoadAndSaveable
{
    void LoadData();
    void SaveData();
}

namespace Melmera
{
    public enum DataSaveLocation
    {
        UNDEFINED = 0,
        /// <summary>
        /// LOCAL is the only save location defined besides UNDEFINED.
        /// </summary>
        LOCAL = 1
    }

    public interface IJsonManageable
    {
        string ToJson(bool prettyPrint);
        void FromJson(string jsons);
    }
}
