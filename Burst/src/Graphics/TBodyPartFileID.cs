/*
 * Holds static tables of content asset paths for character and weapon models, one table per body
 * part or weapon kind, looked up by index.
 */
using System;

using Burst.Scene;
using Burst.Game;

namespace Burst.Graphics
{
    public class TBodyPartFileID
    {
        public TBodyPartFileID() { }

        // This name order must be same as Enum of TBodyPartType.
        public static string[] sHair = { "", "Model//Character//Hair_001", "Model//Character//testHair" };
        public static string[] sHead = { "", "Model//Character//Face_001", "Model//Character//testFace" };
        public static string[] sHeaddress = { "" };
        /// <summary>
        /// Valid indices are 0..4; a larger index throws IndexOutOfRangeException.
        /// </summary>
        public static string[] sBody = { "",
                                "Model//Character//Body_001_One_Run",
                                "Model//Character//Body_001_Dual_Run",
                                "Model//Character//testVC",
                                "Model//Character//Run_ShotGunUp" };
        /// <summary>
        /// This table also lists a special weapon and a shotgun model, so its indices run 0..3.
        /// </summary>
        public static string[] sHandGun = { "", 
                                "Model//Weapon//HG_001",
                                "Model//Weapon//SpecialWeapon//SpecialWeapon_001",
                                "Model//Weapon//Shotgun//ShotGun_002" };
        public static string[] sMachineGun = { "" };
        public static string[] sShotGun = { "" };
    }
}
