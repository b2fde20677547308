/*
 * Generator record that adds a crop list text asset and a SmoothMoves TextureAtlas to the base
 * entries.
 */
using SmoothMoves;
using UnityEngine;

public class SmoothMovesGeneratorInfo : GeneratorInfo {

    public TextAsset CropList;
    public TextureAtlas Atals;
}
