/*
 * Edits a set of device settings, reads them from and writes them to the device over a serial
 * port, and saves, opens and prints them. Model.xml holds one element per model plus a CurModel
 * element; loadModeSet fills the shared model, agreement and regulate objects from the chosen
 * model, and ReshRegu builds one label and one numeric editor per regudata entry. Read and write
 * each open the port, disable the editors, start port.Timersend as a deadline and run a background
 * thread. That thread does a three-step handshake, moves the settings in blocks of Datalenth
 * bytes, sends the exit byte and sets issesse. TimerSend_Elapsed then closes the port, reports a
 * timeout if issesse is still false, and re-enables the editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;
using System.Timers;
using Walkietalkie.Class;
using Walkietalkie.Configure;

namespace Walkietalkie
{
	public class MainForm : MainBaseForm
	{
		/// <summary>
		/// Worker thread of the current read or write. It is assigned before the timer starts,
		/// because TimerSend_Elapsed checks it and aborts it if it is still running.
		/// </summary>
		public static Thread conn;
		 
		/// <summary>
		/// Shared by the UI thread, the worker threads and the timer handler. loadModeSet
		/// overwrites the fields of model, agreement and regulate whenever a model is chosen.
		/// </summary>
		public static PortCommuincation port = new PortCommuincation();//初始化端口参数
		public static Model_Class model = new Model_Class();
		public static Agreement agreement = new Agreement();
		public static Regulate regulate = new Regulate();
		/// <summary>
		/// Holds Model.xml, or the XML taken from an opened .dat file. models is its root "Model"
		/// node and is reset by loadModels and ShowDat.
		/// </summary>
		private XmlDocument doc = new XmlDocument();
		private XmlNode models;
		private List<ToolStripMenuItem> menumodel = new List<ToolStripMenuItem>();
		/// <summary>
		/// Parallel lists: index i in regulbl and reguupdn both belong to regulate.Regudata[i].
		/// Each call to ReshRegu replaces them.
		/// </summary>
		private List<Label> regulbl;
		private List<NumericUpDown> reguupdn;
		private byte[] writedata;
		/// <summary>
		/// One reply frame per block. In each frame the data bytes start at index 4.
		/// </summary>
		private List<byte[]> readdata = new List<byte[]>();
		/// <summary>
		/// Set to false when a transfer starts and to true only after the worker has finished every
		/// step. The timer handler uses it to choose between a "Time Out!" message and a quiet
		/// close.
		/// </summary>
		private bool issesse = false;
		
		#region 控件
		private Panel barPanel;
		private Button btnSetting;
		private Panel panel7;
		private Panel panel6;
		private Button btnPrint;
		private Button btnWrite;
		private Button btnRead;
		private Button btnSave;
		private Button btnOpen;
		private Button btnNew;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem fileItem;
		private ToolStripMenuItem NewItem;
		private ToolStripMenuItem openItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem saveAsItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem printToolStripMenuItem;
		private ToolStripMenuItem exitItem;
		private ToolStripMenuItem editItem;
		private ToolStripMenuItem writeToolStripMenuItem;
		private ToolStripMenuItem readFromRadioToolStripMenuItem;
		private ToolStripMenuItem portItem;
		private ToolStripMenuItem helpItem;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private ToolStripMenuItem modelToolStripMenuItem;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel toolStripStatusLabel1;
		private ToolStripDropDownButton cmbCom;
		private Panel mainpanel;
		private IContainer components = null;
		#endregion
		
		#region 构造器 加载开启发送进程
		public MainForm()
		{
			InitializeComponent();
			// The same handler ends both reads and writes, whether the worker finished or the
			// deadline passed.
			port.Timersend.Elapsed += new ElapsedEventHandler(TimerSend_Elapsed);//添加发送进程
		}
		
		void MainForm_Load(object sender, EventArgs e)
		{
			ReflashCom();
			loadModels();
		} 
		#endregion
		
		#region 新建，打开，另存为，打印，读，写，设置
		void btnNew_Click(object sender, EventArgs e)
		{
			ReshRegu();
		}
		
		void btnOpen_Click(object sender, EventArgs e)
		{
			OpenDat();
		}

		void btnSave_Click(object sender, EventArgs e)
		{
			SaveDat();
		}
		
		void btnPrint_Click(object sender, EventArgs e)
		{
			PrintDocument pd=new PrintDocument();
			// One line per setting: its label and its value.
			pd.PrintPage+=(s,pe)=>{
				for(int i=0;i<regulbl.Count;i++){
					// Lines start at (50, 50) and move 20 units down each time, so setting 3 is
					// drawn at y = 110.
					pe.Graphics.DrawString(regulbl[i].Text+"  "+reguupdn[i].Value,Font,Brushes.Black,50,50+20*i);
				}
			};
			try
			{
				pd.Print();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}
		
		void btnRead_Click(object sender, EventArgs e)
		{
			ReadClick();
		}
		
		void btnWrite_Click(object sender, EventArgs e)
		{
			WriteClick();
		}
		
		void btnSetting_Click(object sender, EventArgs e)
		{
			// The list is refreshed before it drops down, so it shows the ports present now.
			ReflashCom();
			cmbCom.ShowDropDown();
		}
		#endregion
		
		#region 退出
		void exitItem_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion
		
		#region 加载信息
		void LoadLanguage()
		{
			
		}
		void ShowLanguage()
		{
			
		} 
		#endregion
		
		#region 菜单切换语言
		void engulishToolStripMenuItem_Click(object sender, EventArgs e)
		{
			
		}
		
		void 中文ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			
		}
		#endregion
		
		#region 加载Model
		void loadModels(){
			// Expects root Model with one child per model and a CurModel child holding the name of
			// the active model.
			doc.Load(".\\Model.xml");
			models=doc.SelectSingleNode("Model");
			modelToolStripMenuItem.DropDownItems.Clear();
			menumodel.Clear();
			foreach(XmlNode node in models.ChildNodes){
				if(node.Name!="CurModel"){
					XmlElement ele=(XmlElement)node;
					ToolStripMenuItem item=new ToolStripMenuItem();
					item.Size = new System.Drawing.Size(152, 22);
					item.Name = ele.Name;
					item.Text = ele.Name;
					menumodel.Add(item);
				}
			}
			// regulate must be filled before ReshRegu runs, because ReshRegu builds its editors
			// from regulate.Regudata.
			loadModeSet(models.SelectSingleNode("CurModel").InnerText);
			foreach(ToolStripMenuItem item in menumodel){
				modelToolStripMenuItem.DropDownItems.Add(item);
				item.Click += new EventHandler(Model_Click);
			}
			ReshRegu();
		}
		
		void loadModeSet(string setmodel){
			XmlNode curmodelnode=models.SelectSingleNode(setmodel);
			// Each model element needs ComInfo, agreement and regulate children. If one is
			// missing, the node is null and the next SelectSingleNode call throws.
			XmlNode cominfonode=curmodelnode.SelectSingleNode("ComInfo");
			XmlNode agrenode=curmodelnode.SelectSingleNode("agreement");
			XmlNode regunode=curmodelnode.SelectSingleNode("regulate");
			//配置串口信息
			model.raudrate=Convert.ToInt32(cominfonode.SelectSingleNode("raudrate").InnerText.Trim());
			model.linesingle=Convert.ToInt32(cominfonode.SelectSingleNode("linesingle").InnerText.Trim());
			//配置通讯协议
			string[] agrestr=agrenode.SelectSingleNode("firstconn").InnerText.Split(' ');
			agreement.Firstconn=new byte[agrestr.Length];
			for(int i=0;i<agrestr.Length;i++){
				agreement.Firstconn[i]=(byte)Com.hexToDec(agrestr[i]);
			}
			agrestr=agrenode.SelectSingleNode("firstconnre").InnerText.Split(' ');
			agreement.Firstconnre=new byte[agrestr.Length];
			for(int i=0;i<agrestr.Length;i++){
				agreement.Firstconnre[i]=(byte)Com.hexToDec(agrestr[i]);
			}
			agrestr=agrenode.SelectSingleNode("secondconn").InnerText.Split(' ');
			agreement.Secondconn=new byte[agrestr.Length];
			for(int i=0;i<agrestr.Length;i++){
				agreement.Secondconn[i]=(byte)Com.hexToDec(agrestr[i]);
			}
			agrestr=agrenode.SelectSingleNode("secondconnre").InnerText.Split(' ');
			agreement.Secondconnre=new byte[agrestr.Length];
			for(int i=0;i<agrestr.Length;i++){
				agreement.Secondconnre[i]=(byte)Com.hexToDec(agrestr[i]);
			}
			agrestr=agrenode.SelectSingleNode("thridconn").InnerText.Split(' ');
			agreement.Thridconn=new byte[agrestr.Length];
			for(int i=0;i<agrestr.Length;i++){
				agreement.Thridconn[i]=(byte)Com.hexToDec(agrestr[i]);
			}
			agrestr=agrenode.SelectSingleNode("thridconnre").InnerText.Split(' ');
			agreement.Thridconnre=new byte[agrestr.Length];
			for(int i=0;i<agrestr.Length;i++){
				agreement.Thridconnre[i]=(byte)Com.hexToDec(agrestr[i]);
			}
			agrestr=agrenode.SelectSingleNode("readhead").InnerText.Split(' ');
			// These fields are single bytes, so only the first token is used and any further
			// tokens are ignored.
			agreement.Readhead=(byte)Com.hexToDec(agrestr[0]);
			agrestr=agrenode.SelectSingleNode("writehead").InnerText.Split(' ');
			agreement.Writehead=(byte)Com.hexToDec(agrestr[0]);
			agrestr=agrenode.SelectSingleNode("response").InnerText.Split(' ');
			agreement.Regponse=(byte)Com.hexToDec(agrestr[0]);
			agrestr=agrenode.SelectSingleNode("exitconn").InnerText.Split(' ');
			agreement.Exitconn=(byte)Com.hexToDec(agrestr[0]);
			//配置寄存器信息
			agrestr=regunode.SelectSingleNode("startadr").InnerText.Split(' ');
			// Two tokens give the high byte, then the low byte. For example, if hexToDec returns 1
			// and 32, the start address is 1*256+32 = 288.
			regulate.Startadr=Com.hexToDec(agrestr[0])*256+Com.hexToDec(agrestr[1]);
			regulate.Datalenth=Convert.ToInt32(regunode.SelectSingleNode("datalenth").InnerText.Trim());
			regulate.Regudata=new List<string>();
			// Each child's text is one "label|flag" entry, which ReshRegu splits on '|'.
			foreach(XmlNode node in regunode.SelectSingleNode("regudata")){
				regulate.Regudata.Add(node.InnerText);
			}
		}
		
		void Model_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem item=(ToolStripMenuItem)sender;
			loadModeSet(item.Text);
            // The choice is saved to Model.xml, so loadModels picks this model on the next start.
            doc.SelectSingleNode("Model").SelectSingleNode("CurModel").InnerText=item.Text;
            doc.Save(".\\Model.xml");
			ReshRegu();
		}
		
		/// <summary>
		/// Discards the current editors and their values. The new editors start at a value of 0,
		/// which lies inside both ranges; New relies on this to clear the settings.
		/// </summary>
		void ReshRegu(){
			mainpanel.Controls.Clear();
			regulbl=new List<Label>();
			reguupdn=new List<NumericUpDown>();
			for (int i = 0; i < regulate.Regudata.Count; i++) {
				Label lb=new Label();
				lb.Text=regulate.Regudata[i].Split('|')[0];
				regulbl.Add(lb);
				NumericUpDown uptext=new NumericUpDown();
				// A flag of "1" gives the signed range -128..127, and anything else gives 0..255.
				// A Minimum of -128 is later the sign test in GetWriteData and ShowReadData.
				if(regulate.Regudata[i].Split('|')[1]=="1"){
					uptext.Maximum=127;
					uptext.Minimum=-128;
				}
				else{
					uptext.Maximum=255;
					uptext.Minimum=0;
				}
				uptext.DecimalPlaces = 0;
				uptext.Size=new System.Drawing.Size(60, 21);
				reguupdn.Add(uptext);
			}
			
			for (int i = 0; i < regulbl.Count; i++) {
				mainpanel.Controls.Add(regulbl[i]);
				mainpanel.Controls.Add(reguupdn[i]);
				// Entries fill columns of 16. For example, i=20 goes to column 1, row 4: the label
				// is placed at (285, 125) and the editor at (415, 123).
				regulbl[i].Location=new System.Drawing.Point(35+250*(i/16), 25 + 25 * (i%16));
				reguupdn[i].Location=new System.Drawing.Point(165+250*(i/16), 23 + 25 * (i%16));
				regulbl[i].Show();
				regulbl[i].AutoSize=true;
				reguupdn[i].Show();
			}
		}
		#endregion
		
		#region 处理COM口
		void ReflashCom(){
			bool have=false;
			string[] comlist=Com.GetCom();
			// The list is rebuilt only when the port names change, so hovering does not reset the
			// chosen port. After a rebuild the first port is selected, or none when there is none.
			if(comlist.Length!=cmbCom.DropDownItems.Count){
				have=true;
			}else{
				for(int i=0;i<comlist.Length;i++){
					if(cmbCom.DropDownItems[i].Text!=comlist[i]){
						have=true;
						break;
					}
				}
			}
			if(have){
				cmbCom.DropDownItems.Clear();
				for(int i=0;i<comlist.Length;i++){
					cmbCom.DropDownItems.Add(comlist[i]);
				}
				if(comlist.Length>0){
					cmbCom.Text=comlist[0];
			        port.ComName=cmbCom.Text;
				}else{
					// A null ComName makes ReadClick and WriteClick refresh the list once more and
					// stop with "Have no Com!" if there is still no port.
					port.ComName=null;
				}
			}
		}
		
		void cmbCom_MouseEnter(object sender, EventArgs e)
		{
			ReflashCom();
		}
		
		void cmbCom_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			cmbCom.Text=e.ClickedItem.Text;
		    port.ComName=cmbCom.Text;
		}
		#endregion
		
		#region 读数据
		void ReadClick(){
			// With no port chosen, the list is refreshed once, and the transfer goes ahead only if
			// a port appears.
			if(port.ComName==null){
				ReflashCom();
				if(port.ComName==null){
				   MessageBox.Show("Have no Com!");
				   return;
				}
			}
			try
		    {
		           // A new port object is built and opened with model's settings for each
		           // transfer. If either step fails, the error is shown and the method returns
		           // before the editors are disabled or the timer is started.
		           port.NewSerialPort();
		           port.openPort(model);
		    }
		    catch (Exception ex)
		    {
		           MessageBox.Show(ex.ToString());
		           return;
		    }
			// The editors are locked during the transfer; TimerSend_Elapsed enables them again.
			for(int i=0;i<reguupdn.Count;i++){
				reguupdn[i].Enabled=false;
			}
			issesse=false;
			conn=new Thread(new ThreadStart(ReadThread));
		    conn.IsBackground = true;
			// port.Timeout is both the deadline for the whole transfer and the wait for each
			// single exchange.
			port.Timersend.Interval=port.Timeout;
		    port.Timersend.Enabled = true;
		    port.Timersend.Start();
		    conn.Start();
		}
		
		void WriteClick(){
			if(port.ComName==null){
				ReflashCom();
				if(port.ComName==null){
				   MessageBox.Show("Have no Com!");
				   return;
				}
			}
			try
		    {
		           port.NewSerialPort();
		           port.openPort(model);
		    }
		    catch (Exception ex)
		    {
		           MessageBox.Show(ex.ToString());
		           return;
		    }
			for(int i=0;i<reguupdn.Count;i++){
				reguupdn[i].Enabled=false;
			}
			issesse=false;
			conn=new Thread(new ThreadStart(WriteThread));
		    conn.IsBackground = true;
			port.Timersend.Interval=port.Timeout;
		    port.Timersend.Enabled = true;
		    port.Timersend.Start();
		    conn.Start();
		}
		
		private void shakhand(){
			// The three exchanges run in this order, each sending a frame and passing the reply
			// expected for it.
			port.sendReceiveByte(agreement.Firstconn,agreement.Firstconnre,port.Timeout);
			port.sendReceiveByte(agreement.Secondconn,agreement.Secondconnre,port.Timeout);
			port.sendReceiveByte(agreement.Thridconn,agreement.Thridconnre,port.Timeout);
		}
		private void read(){
			// A read frame is [Readhead, address high, address low, length]. The reply is expected
			// to be Datalenth+4 bytes long.
			byte[] send=new byte[4];
			send[0]=agreement.Readhead;
			send[3]=(byte)regulate.Datalenth;
			readdata=new List<byte[]>();
			
			// Block count is Regudata.Count / Datalenth, rounded up. For example, 37 entries with
			// Datalenth 16 give 3 blocks. With Startadr 288, block 1 starts at 304, so send[1]=1
			// and send[2]=48.
			for(int i=0;i<(regulate.Regudata.Count%regulate.Datalenth==0?regulate.Regudata.Count/regulate.Datalenth:regulate.Regudata.Count/regulate.Datalenth+1);i++){
				send[1]=(byte)((regulate.Startadr+i*regulate.Datalenth)/256);
				send[2]=(byte)((regulate.Startadr+i*regulate.Datalenth)%256);
				readdata.Add(port.ReciveMsg(send,regulate.Datalenth+4,port.Timeout));
			}
		}
		private void GetWriteData(){
			writedata=new byte[reguupdn.Count];
			for(int i=0;i<reguupdn.Count;i++){
				if(reguupdn[i].Minimum==-128){
					// Signed values go through sbyte to keep their two's-complement form, so -1 is
					// sent as 255.
					writedata[i]=(byte)(sbyte)reguupdn[i].Value;
				}
				else
					writedata[i]=(byte)reguupdn[i].Value;
			}
		}
		private void ShowReadData(){
			for(int i=0;i<reguupdn.Count;i++){
				if(reguupdn[i].Minimum==-128){
					// Setting i is in block i/Datalenth at index i%Datalenth+4. For example, with
					// Datalenth 16, i=20 is in block 1 at index 8. For signed editors, a byte of
					// 255 shows as -1.
					reguupdn[i].Value=(sbyte)readdata[i/regulate.Datalenth][i%regulate.Datalenth+4];
				}
				else{
					reguupdn[i].Value=readdata[i/regulate.Datalenth][i%regulate.Datalenth+4];
				}
			}
		}
		private void write(){
			// A write frame is the same 4-byte header as a read, followed by the data. Each block
			// must be answered with the single Regponse byte before the next block is sent.
			byte[] send=new byte[4+regulate.Datalenth];
			send[0]=agreement.Writehead;
			send[3]=(byte)regulate.Datalenth;
			for(int i=0;i<(regulate.Regudata.Count%regulate.Datalenth==0?regulate.Regudata.Count/regulate.Datalenth:regulate.Regudata.Count/regulate.Datalenth+1);i++){
				send[1]=(byte)((regulate.Startadr+i*regulate.Datalenth)/256);
			    send[2]=(byte)((regulate.Startadr+i*regulate.Datalenth)%256);
			    // Copies Datalenth bytes, or only what is left of writedata for the last block, whose
			    // frame is cut to that length so nothing past the last setting is written.
			    if(writedata.Length-i*regulate.Datalenth<regulate.Datalenth){
			    	send[3]=(byte)(writedata.Length-i*regulate.Datalenth);
			    	Array.Resize(ref send,4+send[3]);
			    }
			    // With 37 values and Datalenth 16, block 2 has 37-32 = 5 values left, so send[3]=5
			    // and the frame is 9 bytes long.
			    for(int j=0;j<(writedata.Length-i*regulate.Datalenth>regulate.Datalenth?regulate.Datalenth:writedata.Length-i*regulate.Datalenth);j++){
			    	send[j+4]=writedata[i*regulate.Datalenth+j];
			    }
			    port.sendReceiveByte(send,agreement.Regponse,port.Timeout);
			}
		}
		private void ReadThread(){
			shakhand();
			read();
			// The exit byte is sent only after every block has been transferred.
			port.sendbyte(agreement.Exitconn);
			// Invoke waits until the editors are updated on the UI thread, so issesse is set only
			// after the values are shown.
			Invoke(new Action(()=>{
			       ShowReadData();
			    }));
			// issesse is set before the timer is rescheduled to 5 ms. The handler therefore runs
			// almost at once, closes the port and re-enables the editors without a timeout
			// message.
			issesse=true;
			port.Timersend.Enabled = false;
			port.Timersend.Interval=5;
			port.Timersend.Enabled = true;
		}
		
		private void WriteThread(){
			// Values are taken before the handshake, so the bytes written are those present when
			// the write started. The editors are read on the UI thread, through Invoke.
			Invoke(new Action(()=>{
			       GetWriteData();
			    }));
			shakhand();
			write();
			port.sendbyte(agreement.Exitconn);
			issesse=true;
			port.Timersend.Enabled = false;
			port.Timersend.Interval=5;
			port.Timersend.Enabled = true;
		}
		
		public void TimerSend_Elapsed(object sender, ElapsedEventArgs e)
		{
			// The timer is disabled first, so the handler runs once per transfer.
			port.Timersend.Enabled = false;
			// When the deadline has passed, the worker is still running and is aborted before the
			// port is closed.
			if (conn.IsAlive)
			{
			    conn.Abort();
			}
			port.closePort();
			if(!issesse){
				MessageBox.Show("Time Out!");
			}
		   	// The editors are changed through Invoke, on the UI thread.
		   	Invoke(new Action(()=>{
				for(int i=0;i<reguupdn.Count;i++){
					reguupdn[i].Enabled=true;
				}
			}));
		}
		#endregion
		
		#region 更改显示Dat
		/// <summary>
		/// File text is "Walkie~", then the whole XML document, then each editor value preceded by
		/// '$'. Because the XML is included, the file carries its own model definitions.
		/// </summary>
		private string GetSaveDat(){
			string str="";
			str+="Walkie~";
			str+=Com.ConvertXmlToString(doc);
			for(int i=0;i<regulate.Regudata.Count;i++){
				str+="$";
				str+=reguupdn[i].Value.ToString();
			}
			return str;
		}
		private void ShowDat(string str){
			// datstr[0] is the XML text; the remaining items are the values, in editor order.
			string[] datstr=str.Split('$');
			// doc now holds the file's XML. A later model choice through Model_Click saves this
			// document over Model.xml.
			doc.LoadXml(datstr[0]);
			models=doc.SelectSingleNode("Model");
			modelToolStripMenuItem.DropDownItems.Clear();
			menumodel.Clear();
			foreach(XmlNode node in models.ChildNodes){
				if(node.Name!="CurModel"){
					XmlElement ele=(XmlElement)node;
					ToolStripMenuItem item=new ToolStripMenuItem();
					item.Size = new System.Drawing.Size(152, 22);
					item.Name = ele.Name;
					item.Text = ele.Name;
					menumodel.Add(item);
				}
			}
			loadModeSet(models.SelectSingleNode("CurModel").InnerText);
			foreach(ToolStripMenuItem item in menumodel){
				modelToolStripMenuItem.DropDownItems.Add(item);
				item.Click += new EventHandler(Model_Click);
			}
			ReshRegu();
			for(int i=0;i<regulate.Regudata.Count;i++){
				// Values are applied only after ReshRegu has built the editors for the file's
				// current model, matched one to one by index.
				reguupdn[i].Value=Convert.ToInt32(datstr[i+1]);
			}
		}
		private void SaveDat(){
			SaveFileDialog sdialog=new SaveFileDialog();
			sdialog.AddExtension=true;
			sdialog.Title="Save As";
			sdialog.Filter="Dat|*.dat";
			if(sdialog.ShowDialog()==DialogResult.OK){
				if(Com.WriteDat(sdialog.FileName,GetSaveDat())){
					MessageBox.Show("Save Success !");
				}
				else{
					MessageBox.Show("Save Filed !");
				}
			}
		}
		private void OpenDat(){
			string str="";
			OpenFileDialog odialog=new OpenFileDialog();
			odialog.Title="Open";
			odialog.Filter="Dat|*.dat";
			if(odialog.ShowDialog()==DialogResult.OK){
				str = Com.Deserialize(odialog.FileName);
				// The text before the first '~' must be "Walkie". The text after it, up to any
				// next '~', is passed to ShowDat.
				if(str.Split('~')[0]=="Walkie"){
					ShowDat(str.Split('~')[1]);
				}
				else{
					MessageBox.Show("Read Fail,Please Select the correct file");
				}
			}
		}
		#endregion
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region 控件初始化
		/// <summary>
		/// Layout and text come from the form's resources. The File and Edit menu entries are wired
		/// to the same handlers as the toolbar buttons, so each entry runs the same code as its
		/// button.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.barPanel = new System.Windows.Forms.Panel();
			this.btnSetting = new System.Windows.Forms.Button();
			this.panel7 = new System.Windows.Forms.Panel();
			this.panel6 = new System.Windows.Forms.Panel();
			this.btnPrint = new System.Windows.Forms.Button();
			this.btnWrite = new System.Windows.Forms.Button();
			this.btnRead = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnOpen = new System.Windows.Forms.Button();
			this.btnNew = new System.Windows.Forms.Button();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileItem = new System.Windows.Forms.ToolStripMenuItem();
			this.NewItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.saveAsItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editItem = new System.Windows.Forms.ToolStripMenuItem();
			this.writeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.readFromRadioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.portItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.modelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.cmbCom = new System.Windows.Forms.ToolStripDropDownButton();
			this.mainpanel = new System.Windows.Forms.Panel();
			this.barPanel.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// barPanel
			// 
			this.barPanel.Controls.Add(this.btnSetting);
			this.barPanel.Controls.Add(this.panel7);
			this.barPanel.Controls.Add(this.panel6);
			this.barPanel.Controls.Add(this.btnPrint);
			this.barPanel.Controls.Add(this.btnWrite);
			this.barPanel.Controls.Add(this.btnRead);
			this.barPanel.Controls.Add(this.btnSave);
			this.barPanel.Controls.Add(this.btnOpen);
			this.barPanel.Controls.Add(this.btnNew);
			resources.ApplyResources(this.barPanel, "barPanel");
			this.barPanel.Name = "barPanel";
			// 
			// btnSetting
			// 
			this.btnSetting.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.btnSetting, "btnSetting");
			this.btnSetting.FlatAppearance.BorderSize = 0;
			this.btnSetting.Name = "btnSetting";
			this.btnSetting.UseVisualStyleBackColor = false;
			this.btnSetting.Click += new System.EventHandler(this.btnSetting_Click);
			// 
			// panel7
			// 
			this.panel7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.panel7, "panel7");
			this.panel7.Name = "panel7";
			// 
			// panel6
			// 
			this.panel6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.panel6, "panel6");
			this.panel6.Name = "panel6";
			// 
			// btnPrint
			// 
			this.btnPrint.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.btnPrint, "btnPrint");
			this.btnPrint.FlatAppearance.BorderSize = 0;
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.UseVisualStyleBackColor = false;
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// btnWrite
			// 
			this.btnWrite.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.btnWrite, "btnWrite");
			this.btnWrite.FlatAppearance.BorderSize = 0;
			this.btnWrite.Name = "btnWrite";
			this.btnWrite.UseVisualStyleBackColor = false;
			this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
			// 
			// btnRead
			// 
			this.btnRead.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.btnRead, "btnRead");
			this.btnRead.FlatAppearance.BorderSize = 0;
			this.btnRead.Name = "btnRead";
			this.btnRead.UseVisualStyleBackColor = false;
			this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
			// 
			// btnSave
			// 
			this.btnSave.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.btnSave, "btnSave");
			this.btnSave.FlatAppearance.BorderSize = 0;
			this.btnSave.Name = "btnSave";
			this.btnSave.UseVisualStyleBackColor = false;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnOpen
			// 
			this.btnOpen.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.btnOpen, "btnOpen");
			this.btnOpen.FlatAppearance.BorderSize = 0;
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.UseVisualStyleBackColor = false;
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// btnNew
			// 
			this.btnNew.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.btnNew, "btnNew");
			this.btnNew.FlatAppearance.BorderSize = 0;
			this.btnNew.Name = "btnNew";
			this.btnNew.UseVisualStyleBackColor = false;
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.fileItem,
									this.editItem,
									this.portItem,
									this.helpItem,
									this.modelToolStripMenuItem});
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Name = "menuStrip1";
			// 
			// fileItem
			// 
			this.fileItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.NewItem,
									this.openItem,
									this.toolStripSeparator1,
									this.saveAsItem,
									this.toolStripSeparator2,
									this.printToolStripMenuItem,
									this.exitItem});
			this.fileItem.Name = "fileItem";
			resources.ApplyResources(this.fileItem, "fileItem");
			// 
			// NewItem
			// 
			this.NewItem.Name = "NewItem";
			resources.ApplyResources(this.NewItem, "NewItem");
			this.NewItem.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// openItem
			// 
			this.openItem.Name = "openItem";
			resources.ApplyResources(this.openItem, "openItem");
			this.openItem.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// saveAsItem
			// 
			this.saveAsItem.Name = "saveAsItem";
			resources.ApplyResources(this.saveAsItem, "saveAsItem");
			this.saveAsItem.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// printToolStripMenuItem
			// 
			this.printToolStripMenuItem.Name = "printToolStripMenuItem";
			resources.ApplyResources(this.printToolStripMenuItem, "printToolStripMenuItem");
			this.printToolStripMenuItem.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// exitItem
			// 
			this.exitItem.Name = "exitItem";
			resources.ApplyResources(this.exitItem, "exitItem");
			this.exitItem.Click += new System.EventHandler(this.exitItem_Click);
			// 
			// editItem
			// 
			this.editItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.writeToolStripMenuItem,
									this.readFromRadioToolStripMenuItem});
			this.editItem.Name = "editItem";
			resources.ApplyResources(this.editItem, "editItem");
			// 
			// writeToolStripMenuItem
			// 
			this.writeToolStripMenuItem.Name = "writeToolStripMenuItem";
			resources.ApplyResources(this.writeToolStripMenuItem, "writeToolStripMenuItem");
			this.writeToolStripMenuItem.Click += new System.EventHandler(this.btnWrite_Click);
			// 
			// readFromRadioToolStripMenuItem
			// 
			this.readFromRadioToolStripMenuItem.Name = "readFromRadioToolStripMenuItem";
			resources.ApplyResources(this.readFromRadioToolStripMenuItem, "readFromRadioToolStripMenuItem");
			this.readFromRadioToolStripMenuItem.Click += new System.EventHandler(this.btnRead_Click);
			// 
			// portItem
			// 
			this.portItem.Name = "portItem";
			resources.ApplyResources(this.portItem, "portItem");
			// 
			// helpItem
			// 
			this.helpItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.aboutToolStripMenuItem});
			this.helpItem.Name = "helpItem";
			resources.ApplyResources(this.helpItem, "helpItem");
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
			// 
			// modelToolStripMenuItem
			// 
			this.modelToolStripMenuItem.Name = "modelToolStripMenuItem";
			resources.ApplyResources(this.modelToolStripMenuItem, "modelToolStripMenuItem");
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.toolStripStatusLabel1,
									this.cmbCom});
			resources.ApplyResources(this.statusStrip1, "statusStrip1");
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.SizingGrip = false;
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
			// 
			// cmbCom
			// 
			this.cmbCom.Name = "cmbCom";
			resources.ApplyResources(this.cmbCom, "cmbCom");
			this.cmbCom.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cmbCom_DropDownItemClicked);
			this.cmbCom.MouseEnter += new System.EventHandler(this.cmbCom_MouseEnter);
			// 
			// mainpanel
			// 
			resources.ApplyResources(this.mainpanel, "mainpanel");
			this.mainpanel.Name = "mainpanel";
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainpanel);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.barPanel);
			this.Controls.Add(this.menuStrip1);
			this.Name = "MainForm";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.Controls.SetChildIndex(this.menuStrip1, 0);
			this.Controls.SetChildIndex(this.barPanel, 0);
			this.Controls.SetChildIndex(this.statusStrip1, 0);
			this.Controls.SetChildIndex(this.mainpanel, 0);
			this.barPanel.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
