using System;
using System.Drawing;
using System.ComponentModel;

namespace Vintasoft.Annotation
{
    /// <summary>
    /// Represents a rotation assistant, which helps to change angle of the annotation.
    /// </summary>
    public sealed class RotationAssistant
    {
        #region Fields

        float radius;
        Color backColor;
        Color segmentBorderColor;
        DiscreteAngle discreteAngle;
        bool enabled;
        #endregion



        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RotationAssistant"/> class.
        /// </summary>
        public RotationAssistant()
        {
            // These values match the DefaultValue attributes on Radius, DiscreteAngle and Enabled;
            // change both together.
            radius = 100;
            discreteAngle = DiscreteAngle.angle45;
            enabled = true;
        }

        #endregion



        #region Properties

        /// <summary>
        /// Gets or sets the radius of this RotationAssistant.
        /// </summary>
        [DefaultValue(100f)]
        [Description("The radius of this RotationAssistant.")]
        public float Radius
        {
            get
            {
                return radius;
            }
            set
            {
                this.radius = value;
            }
        }

        /// <summary>
        /// Gets or sets the background color of this RotationAssistant.
        /// </summary>
        [Description("The background color of this RotationAssistant.")]
        public Color BackColor
        {
            get
            {
                return backColor;
            }
            set
            {
                backColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the border color of the segment of the RotationAssistant.
        /// </summary>
        [Description("The border color of the segment of the RotationAssistant.")]
        public Color SegmentBorderColor
        {
            get
            {
                return segmentBorderColor;
            }
            set
            {
                segmentBorderColor = value;
            }
        }



        /// <summary>
        /// The descrete angle of RotationAssistant.
        /// </summary>
        [DefaultValue(DiscreteAngle.angle45)]
        [Description("The descrete angle of RotationAssistant.")]
        public DiscreteAngle DiscreteAngle
        {
            get
            {
                return discreteAngle;
            }
            set
            {
                discreteAngle = value;
            }
        }


        /// <summary>
        /// Gets or sets a value that indicates whether this RotationAssistant is enabled.
        /// </summary>
        [Description("Indicates whether the RotationAssistant is visible and can respond to user interaction.")]
        [DefaultValue(true)]
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }
        #endregion

        /// <summary>
        /// Discrete angle of rotation by selected discreteAngle.
        /// </summary>
        /// <param name="angle"></param>
        public float Discrete(float angle)
        {
            // Math.Floor rounds the quotient down, so discreteValue is the number of whole steps
            // below the angle, for negative angles too. With a 45
            // step, 100 gives 2, so the candidates are 90 and 135.
            int discreteValue = (int)Math.Floor(angle / (int)discreteAngle);

            // The step comes from the int value of DiscreteAngle. If that value is zero, the cast
            // division on the line above has no defined integer result.
            float bottom = (discreteValue * ((int)discreteAngle));
            float top = ((discreteValue + 1) * ((int)discreteAngle));

            // A tie goes to top. With a 45 step, 112.5 is as far from 90 as from 135 and gives
            // 135.
            angle = Math.Abs(angle - bottom) < Math.Abs(angle - top)
                        ? bottom
                        : top;

            // Only a result of 360 or more is wrapped; negative angles come back unchanged. 350
            // with a 45 step rounds to 360 and is returned as 0.
            if (angle >= 360)
                angle -= 360;

            return angle;
        }
    }
}
