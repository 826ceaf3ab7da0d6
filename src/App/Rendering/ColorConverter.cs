/*
 * Keeps one color in two synchronized forms, RGB and CMYK, with every channel masked to 0–255.
 * Each setter masks its input with 0xff and then rebuilds the other form: RGB setters call
 * UpdateCmykFromRgb, and CMYK setters call UpdateRgbFromCmyk. Clone packs the current RGB channels
 * through Rgb into a new ColorChannels.
 */
namespace App.Rendering {
    class ColorConverter {
        int red;
        int green;
        int blue;
        int cyan;
        int magenta;
        int yellow;
        int black;
        public ColorConverter() {
        }
        public int Rgb {
            get {
                // Red goes in the low byte, green in the next and blue in the third, so red 0x12,
                // green 0x34 and blue 0x56 pack to 0x563412, with the top byte zero.
                int action = ((red & 0xff)) + ((green & 0xff) * 0x100) + ((blue & 0xff) * 0x10000);
                return action;
            }
            set {
                red = value & 0xff;
                // Masking before dividing pulls out the second byte alone, and any bits above
                // 0xffffff in value are ignored.
                green = (value & 0xff00) / 0x100;
                blue = (value & 0xff0000) / 0x10000;
                UpdateCmykFromRgb();
            }
        }
        public int Red {
            get {
                int action = red;
                return action;
            }
            set {
                red = value & 0xff;
                UpdateCmykFromRgb();
            }
        }
        public int Green {
            get {
                int action = green;
                return action;
            }
            set {
                green = value & 0xff;
                UpdateCmykFromRgb();
            }
        }
        public int Blue {
            get {
                int action = blue;
                return action;
            }
            set {
                blue = value & 0xff;
                UpdateCmykFromRgb();
            }
        }
        public int Cyan {
            get {
                int action = cyan;
                return action;
            }
            set {
                // Only RGB is recomputed from all four current CMYK values, so the stored CMYK
                // channels keep exactly what was set and are not renormalized.
                cyan = value & 0xff;
                UpdateRgbFromCmyk();
            }
        }
        public int Magenta {
            get {
                int action = magenta;
                return action;
            }
            set {
                magenta = value & 0xff;
                UpdateRgbFromCmyk();
            }
        }
        public int Yellow {
            get {
                int action = yellow;
                return action;
            }
            set {
                yellow = value & 0xff;
                UpdateRgbFromCmyk();
            }
        }
        public int Black {
            get {
                int action = black;
                return action;
            }
            set {
                black = value & 0xff;
                UpdateRgbFromCmyk();
            }
        }
        public void SetRgbInverted(int invertedRed, int invertedGreen, int invertedBlue) {
            // Each argument is masked to 0–255 and subtracted from 255, so 0 becomes 255 and 300
            // (masked to 44) becomes 211.
            red = 0xff - (short) ((invertedRed) & 0xff);
            green = 0xff - (short) ((invertedGreen) & 0xff);
            blue = 0xff - (short) ((invertedBlue) & 0xff);
            UpdateCmykFromRgb();
        }
        public ColorChannels Clone() {
            var action = new ColorChannels();
            // Only the RGB channels are copied, packed by Rgb with a zero top byte, so the CMYK
            // values are not carried over.
            action.Argb = Rgb;
            var result = action;
            return result;
        }
        public void SetCmykValues(int cyanValue, int magentaValue, int yellowValue, int blackValue) {
            cyan = (cyanValue) & 0xff;
            magenta = (magentaValue) & 0xff;
            yellow = (yellowValue) & 0xff;
            black = (blackValue) & 0xff;
            UpdateRgbFromCmyk();
        }
        void UpdateRgbFromCmyk() {
            // Each RGB channel is 255 minus round(K + C·(255−K)/255); with C 128 and K 0 this
            // gives 128, so red is 127. The clamp keeps the subtraction from going negative.
            red = (int)System.Math.Round(black + cyan * (0xff - black) / (double)0xff);
            if (red > 0xff) {
                red = 0xff;
            }
            red = 0xff - red;
            green = (int)System.Math.Round(black + magenta * (0xff - black) / (double)0xff);
            if (green > 0xff) {
                green = 0xff;
            }
            green = 0xff - green;
            blue = (int)System.Math.Round(black + yellow * (0xff - black) / (double)0xff);
            if (blue > 0xff) {
                blue = 0xff;
            }
            blue = 0xff - blue;
        }
        void UpdateCmykFromRgb() {
            // Each complement of the RGB channels is a provisional C, M or Y, and black takes the
            // smallest of them.
            cyan = 0xff - red;
            magenta = 0xff - green;
            yellow = 0xff - blue;
            if (cyan < magenta) {
                if (cyan < yellow) {
                    black = cyan;
                } else {
                    black = yellow;
                }
            } else if (magenta < yellow) {
                black = magenta;
            } else {
                black = yellow;
            }
            // When black is 255 every RGB channel is 0, and the divisor 255 − black below would be
            // zero, so C, M and Y are pinned to 255 instead.
            if (black == 0xff) {
                cyan = 0xff;
                magenta = 0xff;
                yellow = 0xff;
            } else {
                // For RGB (100,50,200), black is 55, so cyan is round(100·255/200) = 128, magenta
                // is round(150·255/200) = 191 and yellow is 0.
                cyan = (int)System.Math.Round((double) (((0xff - red - black) * 0xff)) / (0xff - black));
                magenta = (int)System.Math.Round((double) (((0xff - green - black) * 0xff)) / (0xff - black));
                yellow = (int)System.Math.Round((double) (((0xff - blue - black) * 0xff)) / (0xff - black));
            }
        }
    }
}
