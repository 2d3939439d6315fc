using System;
using System.Windows.Forms;
using Tekla.Structures.Dialog;
using Tekla.Structures.Dialog.UIControls;
using Tekla.Structures.Plugins;

namespace ObnoLia
{
	public partial class ObnoLiaForm : PluginFormBase
	{
		private void OnMainTypeChanged(object sender, EventArgs e)
		{
			bool flag = false;
			int num = this.imageListComboBox3.SelectedIndex;
			if (num == 1)
			{
				flag = true;
			}
			this.secondProfileText.Enabled = flag;
			this.checkBox37.Enabled = flag;
			this.profileCatalog2.Enabled = flag;
			this.secondDepthText.Enabled = flag;
			this.checkBox40.Enabled = flag;
			this.secondLengthText.Enabled = flag;
			this.checkBox38.Enabled = flag;
			this.secondCoverText.Enabled = flag;
			this.checkBox41.Enabled = flag;
			this.secondWidthText.Enabled = flag;
			this.checkBox39.Enabled = flag;
			this.mainCoverText.Enabled = flag;
			this.checkBox36.Enabled = flag;
			this.mainDepthText.Enabled = flag;
			this.checkBox35.Enabled = flag;
			this.mainWidthText.Enabled = flag;
			this.checkBox34.Enabled = flag;
			this.mainLengthText.Enabled = flag;
			this.checkBox33.Enabled = flag;
			this.comboBox5.Enabled = flag;
			this.checkBox32.Enabled = flag;
		}
		private void OnMainProfileChanged(object sender, EventArgs e)
		{
			this.mainProfileText.Text = this.mainProfileCatalog.SelectedProfile;
			base.SetAttributeValue(this.mainProfileText, this.mainProfileCatalog.SelectedProfile);
		}
		private void OnSecondProfileChanged(object sender, EventArgs e)
		{
			this.secondProfileText.Text = this.profileCatalog2.SelectedProfile;
			base.SetAttributeValue(this.secondProfileText, this.profileCatalog2.SelectedProfile);
		}
		private void OnThirdTypeChanged(object sender, EventArgs e)
		{
			bool enabled = true;
			int num = this.imageListComboBox5.SelectedIndex;
			if (num == 0)
			{
				enabled = false;
			}
			this.checkBox48.Enabled = enabled;
			this.textBox33.Enabled = enabled;
			this.checkBox65.Enabled = enabled;
			this.textBox47.Enabled = enabled;
			this.checkBox64.Enabled = enabled;
			this.textBox46.Enabled = enabled;
			this.checkBox77.Enabled = enabled;
			this.imageListComboBox6.Enabled = enabled;
			this.checkBox76.Enabled = enabled;
			this.textBox55.Enabled = enabled;
		}
		private void OnFourthProfileChanged(object sender, EventArgs e)
		{
			this.fourthProfileText.Text = this.fourthProfileCatalog.SelectedProfile;
			base.SetAttributeValue(this.fourthProfileText, this.fourthProfileCatalog.SelectedProfile);
		}
		private void OnEighthProfileChanged(object sender, EventArgs e)
		{
			this.eighthProfileText.Text = this.eighthProfileCatalog.SelectedProfile;
			base.SetAttributeValue(this.eighthProfileText, this.eighthProfileCatalog.SelectedProfile);
		}
		private void OnSeventhProfileChanged(object sender, EventArgs e)
		{
			this.seventhProfileText.Text = this.profileCatalog6.SelectedProfile;
			base.SetAttributeValue(this.seventhProfileText, this.profileCatalog6.SelectedProfile);
		}
		private void OnSixthProfileChanged(object sender, EventArgs e)
		{
			this.sixthProfileText.Text = this.profileCatalog5.SelectedProfile;
			base.SetAttributeValue(this.sixthProfileText, this.profileCatalog5.SelectedProfile);
		}
		private void OnFifthProfileChanged(object sender, EventArgs e)
		{
			this.fifthProfileText.Text = this.fifthProfileCatalog.SelectedProfile;
			base.SetAttributeValue(this.fifthProfileText, this.fifthProfileCatalog.SelectedProfile);
		}
		private void SetGroupEnabled(int checkBoxIndex, CheckBox checkBox1, TextBox tBprofile1Ref, CheckBox checkBox2, TextBox tBprofile2Ref)
		{
			if (checkBoxIndex == 0)
			{
				checkBox1.Enabled = false;
				tBprofile1Ref.Enabled = false;
				checkBox2.Enabled = false;
				tBprofile2Ref.Enabled = false;
				return;
			}
			checkBox1.Enabled = true;
			tBprofile1Ref.Enabled = true;
			if (checkBoxIndex == 1)
			{
				checkBox2.Enabled = false;
				tBprofile2Ref.Enabled = false;
				return;
			}
			checkBox2.Enabled = true;
			tBprofile2Ref.Enabled = true;
		}
		private void OnFourthTypeChanged(object sender, EventArgs e)
		{
			this.SetGroupEnabled(this.comboBox17.SelectedIndex, this.checkBox78, this.fourthProfileText, this.checkBox79, this.fourthTextA);
		}
		private void OnEighthTypeChanged(object sender, EventArgs e)
		{
			this.SetGroupEnabled(this.comboBox29.SelectedIndex, this.checkBox106, this.eighthProfileText, this.checkBox107, this.eighthTextA);
		}
		private void OnSeventhTypeChanged(object sender, EventArgs e)
		{
			this.SetGroupEnabled(this.comboBox26.SelectedIndex, this.checkBox99, this.seventhProfileText, this.checkBox100, this.seventhTextA);
		}
		private void OnSixthTypeChanged(object sender, EventArgs e)
		{
			this.SetGroupEnabled(this.comboBox23.SelectedIndex, this.checkBox92, this.sixthProfileText, this.checkBox93, this.sixthTextA);
		}
		private void OnFifthTypeChanged(object sender, EventArgs e)
		{
			this.SetGroupEnabled(this.comboBox20.SelectedIndex, this.checkBox85, this.fifthProfileText, this.checkBox86, this.fifthTextA);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
