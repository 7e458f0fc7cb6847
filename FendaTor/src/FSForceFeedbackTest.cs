/*
 * Holds three toggles for a force-feedback test view, reports each change through
 * INotifyPropertyChanged so bound controls update, and plays or stops recorded wheel effects
 * through FSUtilCplFFBTests. PlayEffects works as a toggle: if either playback kind is running it
 * stops both, otherwise it starts whatever recordings the current flags select. The SDK passed to
 * the constructor supplies the wheel interfaces for each start call.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Path = System.IO.Path;

namespace FendaTor
{
    public class FSForceFeedbackTest : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters call this with no
        /// argument.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand? CmdFFBEffectEnable { get; private set; }
        public ICommand? CmdFFEffectEnable { get; private set; }

        private void CommandRelaySet()
        {
            CmdFFBEffectEnable = new FSUiCommandRelay((param) => PrivateFFBEffectEnable(param));
            CmdFFEffectEnable = new FSUiCommandRelay((param) => PrivateFFEffectEnable(param));
        }

        private void PrivateFFBEffectEnable(object Index)
        {
        }

        private void PrivateFFEffectEnable(object Index)
        {
        }

        private readonly FSDeviceSdk Sdk;

        private bool m_FFBOnlyForce;
        public bool FFBOnlyForce
        {
            get => m_FFBOnlyForce;
            // Notifies on every assignment, even when the new value equals the old one.
            set
            {
                m_FFBOnlyForce = value;
                NotifyPropertyChanged();
            }
        }

        private bool m_FFEngineVibration;
        public bool FFEngineVibration
        {
            get => m_FFEngineVibration;
            set
            {
                m_FFEngineVibration = value;
                NotifyPropertyChanged();
            }
        }


        private bool m_FFRoadTexture;
        public bool FFRoadTexture
        {
            get => m_FFRoadTexture;
            set
            {
                m_FFRoadTexture = value;
                NotifyPropertyChanged();
            }
        }


        public FSForceFeedbackTest(FSDeviceSdk DevSdk)
        {
            Sdk = DevSdk;

            CommandRelaySet();

            m_FFBOnlyForce = false;
            m_FFEngineVibration = false;
            m_FFRoadTexture = false;
        }

        public void StopEffects()
        {
            // Both stop calls run regardless of which playback, if any, is active.
            FSUtilCplFFBTests.StopPlayForceFeedback();
            FSUtilCplFFBTests.StopPlayFullForce();
        }

        public void PlayEffects()
        {
            if (Sdk is null)
            {
                return;
            }

            // A second call while anything plays therefore stops playback instead of restarting
            // it.
            if (FSUtilCplFFBTests.IsForceFeedbackPlaying() || FSUtilCplFFBTests.IsFullForcePlaying())
            {
                StopEffects();
                return;
            }

            // This check is separate from the chain below, so the force recording and one wav can
            // start together.
            if (FFBOnlyForce)
            {
                FSUtilCplFFBTests.StartRecordedForceFeedback(Sdk.InterfaceCmdWheel!, "FFBForcesOnly.dat");
            }
            // The chain picks at most one wav: engine only gives EngineVibration, road only gives
            // RoadTexture, both give EngineRoadMix, and neither starts no full-force playback.
            if (FFEngineVibration && !FFRoadTexture)
            {
                FSUtilCplFFBTests.StartRecordedFullForce(Sdk.InterfaceCmdWheel!, Sdk.InterfaceCmdWheelFullForce!, "EngineVibration.wav");
            }
            else if (!FFEngineVibration && FFRoadTexture)
            {
                FSUtilCplFFBTests.StartRecordedFullForce(Sdk.InterfaceCmdWheel!, Sdk.InterfaceCmdWheelFullForce!, "RoadTexture.wav");
            }
            else if (FFEngineVibration && FFRoadTexture)
            {
                FSUtilCplFFBTests.StartRecordedFullForce(Sdk.InterfaceCmdWheel!, Sdk.InterfaceCmdWheelFullForce!, "EngineRoadMix.wav");
            }
        }

    }
}
