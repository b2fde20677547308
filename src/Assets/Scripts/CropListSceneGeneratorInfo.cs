/*
 * Generator record that adds a crop list text asset and an exAtlas to the base entries.
 */
using UnityEngine;

public class CropListSceneGeneratorInfo : GeneratorInfo {

    public TextAsset CropList;
    public exAtlas Atals;
}
