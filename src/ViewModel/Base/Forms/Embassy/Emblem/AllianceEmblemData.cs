/*
 * Describes an alliance emblem by three ids (background, logo and color) and derives the sprite
 * names and Unity color from them. It also converts to and from a compact "bg:B,img:L,col:C"
 * string. The setters ignore ids outside their ranges, so earlier values survive, and an id never
 * set stays -1. Static helpers build the same names and colors for a bare id, without an instance.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Embassy.Emblem
{
    /// <summary>
    /// Данные для построения эмблемы альянса
    /// Включает в себя: 
    /// 1) Название фон
    /// 2) Название логотипа
    /// 3) Цвет логотипа
    /// </summary>
    public class AllianceEmblemData
    {
        /// <summary>
        /// Ids are 1-based: backgrounds 1–20, logos 1–92 and colors 1–22, the last matching the
        /// length of Colors.
        /// </summary>
        public const int MinId = 1;
        public const int MaxBackgroundId = 20;
        public const int MaxLogoId = 92;
        public const int MaxColorId = 22;

        /// <summary>
        /// The d2 format pads to two digits, so 5 gives "clan_05" and 92 gives "clan_92".
        /// </summary>
        private const string LogoImageNameFormat = "clan_{0:d2}";
        private const string BackgroundImageNameFormat = "clan_bg_{0:d2}";
        private const string BackgroundImageMaskNameFormat = "clan_mask_{0:d2}";
        private const string AllianceEmblemStringFormat = "bg:{0},img:{1},col:{2}";

        /// <summary>
        /// Color id n is stored at index n-1.
        /// </summary>
        public static readonly Color[] Colors = new[]
            {
                Color255(128, 0, 0), //1
                Color255(222, 18, 18), //2
                Color255(255, 46, 46), //3
                Color255(227, 83, 0), //4
                Color255(255, 183, 0), //5
                Color255(251, 255, 0), //6
                Color255(128, 255, 0), //7
                Color255(105, 186, 0), //8
                Color255(2, 115, 0), //9
                Color255(0, 255, 183), //10
                Color255(0, 143, 143), //11
                Color255(0, 119, 255), //12
                Color255(14, 68, 176), //13
                Color255(18, 75, 220), //14
                Color255(86, 49, 235), //15
                Color255(154, 54, 255), //16
                Color255(211, 36, 255), //17
                Color255(225, 31, 147), //18
                Color255(255, 13, 91), //19
                Color255(255, 255, 255), //20
                Color255(82, 82, 82), //21
                Color255(36, 36, 36), //22
            };

        /// <summary>
        /// Scales 0–255 channels to Unity's 0–1 range; 255 gives 1.0 and 128 about 0.502.
        /// </summary>
        public static Color Color255(byte r, byte g, byte b)
        {
            return new Color((float)r/255, (float)g/255, (float)b/255);
        }

        /// <summary>
        /// -1 marks an unset id; it appears as -1 in AllianceEmblemString, and an unset color reads
        /// as black.
        /// </summary>
        private int _backgroundId = -1;
        private int _colorId = -1;
        private int _logoId = -1;

        public AllianceEmblemData Set(int backgroundId, int colorId, int logoId)
        {
            BackgroundId = backgroundId;
            ColorId = colorId;
            LogoId = logoId;
            return this;
        }

        /// <summary>
        /// Parses the emblem string and then stores the alliance id; a null or empty string throws
        /// ArgumentException.
        /// </summary>
        public AllianceEmblemData Set(string emblemString, long allianceId)
        {
            AllianceEmblemString = emblemString;
            AllianceId = allianceId;
            return this;
        }

        public int LogoId
        {
            get { return _logoId; }
            set
            {
                // An out-of-range value is dropped silently, so LogoImageName stays null until a
                // valid id arrives.
                if (value >= MinId && value <= MaxLogoId)
                {
                    _logoId = value;
                    LogoImageName = string.Format(LogoImageNameFormat, _logoId);
                }
            }
        }
        public int BackgroundId
        {
            get { return _backgroundId; }
            set
            {
                if (value >= MinId && value <= MaxBackgroundId)
                {
                    _backgroundId = value;
                    BackgroundImageName = string.Format(BackgroundImageNameFormat, _backgroundId);
                    BackgroundImageMaskName = string.Format(BackgroundImageMaskNameFormat, _backgroundId);
                }
            }
        }
        public int ColorId
        {
            get { return _colorId; }
            set
            {
                if (value >= MinId && value <= MaxColorId)
                {
                    _colorId = value;
                }
            }
        }

        public string LogoImageName { get; private set; }
        public string BackgroundImageName { get; private set; }
        public string BackgroundImageMaskName { get; private set; }
        public Color Color
        {
            get
            {
                // The setter admits only 1–22, so this returns black just for an unset color.
                if (_colorId == -1 || _colorId > Colors.Length)
                    return UnityEngine.Color.black;
                return Colors[_colorId - 1];
            }
        }

        public string AllianceEmblemString
        {
            // Background 3, logo 15 and color 7 give "bg:3,img:15,col:7".
            get { return string.Format(AllianceEmblemStringFormat, _backgroundId, _logoId, _colorId); }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("Invalid emblem data");
                }

                // The parser starts after the first colon, or at index 0 when there is none. It
                // collects each run of digits and assigns the runs to background, logo and color
                // in that order, ignoring the labels. "bg:3,img:15,col:7" and "3,15,7" both give
                // 3, 15 and 7; runs after the third are ignored.
                int index = 0;
                var tStart = -1;
                var tCount = 0;
                // Running to i == value.Length lets the end of the string close a final digit run,
                // such as the 7 above.
                for (int i = value.IndexOf(':') + 1; 0 <= i && i <= value.Length; i++)
                {
                    if ((i < value.Length) && char.IsDigit(value[i]))
                    {
                        if (tStart == -1)
                        {
                           tStart = i; 
                        }
                        tCount++;
                    }
                    else
                    {
                        if (tStart == -1)
                        {
                            continue;
                        }

                        int number;
                        // A digit run too large for int is not assigned and does not advance the
                        // slot index.
                        if (!int.TryParse(value.Substring(tStart, tCount), out number))
                        {
                            continue;
                        }

                        tStart = -1;
                        tCount = 0;

                        // An out-of-range number still uses up its slot even though its setter
                        // drops it.
                        switch (index)
                        {
                            case 0:
                                BackgroundId = number;
                                break;
                            case 1:
                                LogoId = number;
                                break;
                            case 2:
                                ColorId = number;
                                break;
                        }

                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Kept apart from the ids and not included in AllianceEmblemString.
        /// </summary>
        public long AllianceId { get; set; }

        /// <summary>
        /// Сгенерить имя спрайта для фона (удобно чтобы подключать их в контексты без создания дополнительного объекта данных)
        /// </summary>
        public static string GenerateBackgroundImageName(int backgroundId)
        {
            return string.Format(BackgroundImageNameFormat, backgroundId);
        }
        public static string GenerateBackgroundImageMaskName(int backgroundId)
        {
            return string.Format(BackgroundImageMaskNameFormat, backgroundId);
        }
        public static string GenerateLogoImageName(int logoId)
        {
            return string.Format(LogoImageNameFormat, logoId);
        }
        /// <summary>
        /// Сгенерить цвет по id цвета
        /// </summary>
        public static Color GetColorById(int colorId)
        {
            // Ids outside 1–22 give black instead of throwing.
            if (colorId < 1 || colorId > Colors.Length)
                return UnityEngine.Color.black;
            return Colors[colorId - 1];
        }
    }
}
