#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"207d80d3ffd2ff6257c76e194b94bf673f2a8960", @"/Views/Home/Index.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"f0da43ea968a81676c345c8d4b5ab24a52a71c83", @"/Views/_ViewImports.cshtml")]
    public class Views_Home_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "Create", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-controller", "LocalUsers", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper;
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral(@"<style>
    .itemButtons {
        margin-left: 5px;
        opacity: 0
    }

    .itemTitle:hover .itemButtons {
        opacity: 1;
    }

    .contactDiv {
        cursor: pointer;
    }

    .contactDiv:hover {
        background-color: #f8e493;
    }

    .contactDivSelected {
        background-color: #f8db69;
    }


    /* Firefox old*/
    @-moz-keyframes blink {
        0% {
            opacity:1;
        }
        50% {
            opacity:0;
        }
        100% {
            opacity:1;
        }
    } 

    @-webkit-keyframes blink {
        0% {
            opacity:1;
        }
        50% {
            opacity:0;
        }
        100% {
            opacity:1;
        }
    }
    /* IE */
    @-ms-keyframes blink {
        0% {
            opacity:1;
        }
        50% {
            opacity:0;
        }
        100% {
            opacity:1;
        }
    } 
    /* Opera and prob css3 final iteration */
    @keyframes blink {
        0% {
            opacity:1;
        }
        50% {
            opacity:0;
        }
        100% {
            opacity:1;
        }
    } 
    .blink-image {
        -moz-anim");
            WriteLiteral(@"ation: blink normal 2s infinite ease-in-out; /* Firefox */
        -webkit-animation: blink normal 2s infinite ease-in-out; /* Webkit */
        -ms-animation: blink normal 2s infinite ease-in-out; /* IE */
        animation: blink normal 2s infinite ease-in-out; /* Opera and prob css3 final iteration */
    }
</style>

");
            ViewData["Title"] = "Zennoria Messenger T";
            WriteLiteral(@"
<div class=""text-center"">
    <div id=""recentGuiPainLogMessages"" style=""color: red; font-weight: bold; text-align: left; overflow: auto; max-height: 200px""></div>
    <table style=""width: 100%"">
        <tr>
            <td valign=""top"">
                <script type=""text/javascript"">   
                    var selectedContactId, selectedLocalUserId, latestMessagesVersion, localUsersAndContactsApiResponse; 
                    function getLocalUser(localUserId) {
                        var r = null;
                        $.each(localUsersAndContactsApiResponse, function (i0, localUser) {
                            if (localUser.Id == localUserId)
                                r = localUser;
                        });
                        return r;
                    }
                    function updateSendMessagePanelVisibility() {                        
                        $('#sendMessagePanel').css('display', 'none');
              ");
            WriteLiteral(@"          $('#cantSendMessagePanel').css('display', 'none');   
                        var localUser = getLocalUser(selectedLocalUserId);
                        if (localUser && localUser.IsConnected) {   
                             $('#sendMessagePanel').css('display', '');  
                        }
                        else {
                            $('#cantSendMessagePanel').css('display', ''); 
                            $('#cantSendMessagePanel').html('connecting to P2P network... <a href=""/LocalUsers/Details/' + selectedLocalUserId + '"">see details</a>'); 
                        }                        
                    }
                    function loadMessages(contactId, localUserId) {
                       // console.log(""loadMessages  "" + localUserId + "", "" + contactId + '     00002 ' + Date.now());

                        $('#messagesPleaseSelectContact').css('display', 'none');
                        $('#messagesLoading').css('display', 'none');
                        $('#messagesPanel').css('display', 'none');          
                        $('#messagesContactIsUnconfirmed').css('display', 'none');

                        if (con");
            WriteLiteral(@"tactId < 0) // if ""temporary"" contact
                        {
                            $('#messagesContactIsUnconfirmed').css('display', '');
                            selectedContactId = contactId;
                            selectedLocalUserId = localUserId;
                        }
                        else {
                            $('#messagesLoading').css('display', '');
                            $.getJSON('/XHR/Messages?contactId=' + contactId + '&localUserId=' + localUserId, function (r) {
                                var messagesTable = $('#messagesTable').find('tbody');
                                messagesTable.html('');// todo race condition check 1684
                                latestMessagesVersion = r.messagesVersion;
                                $.each(r.messages, function (i0, msg) {
                                    var msgDiv = $(""<div/>"");
                                    msgDiv.text(msg.Text);
                                    if (msg.IsOutgoing == true) {
                                        msgDiv.css('text-align', 'right');
                                        if (msg.IsDelivered) msgDiv.append($(""<img src='/sv");
            WriteLiteral(@"g/tick.svg' style='margin-left: 4px; height:18px' title='The message is delivered' />""));
                                        else msgDiv.append($(""<img src='/svg/hourglass.svg' style='margin-left: 4px; height:11px' title='The message not delivered yet'  />""));                                      
                                    }
                                    else msgDiv.css('text-align', 'left');
                                    
                                    var msgTR = $(""<tr/>"");
                                    var msgTD1 = $('<td/>'); msgTD1.append(msgDiv);
                                    msgTR.append(msgTD1);

                                    var dt = new Date(msg.LocalCreationTimeUTC);
                                    var time = dt.toLocaleTimeString();
                                    var msgTD2 = $('<td  style=""color: #888;""/>');
                                    var msgDetailsE = $(""<span style='color: #888; ");
            WriteLiteral(@"display: none'><br/>"" + dt + ""&emsp;</span>"").append(document.createTextNode(msg.RemoteEP));
                                    msgTD2.append(time);
                                    var msgDetailsExpander = $('<a title=""Show/hide details"" style=""cursor: pointer; margin-left: 5px""><img src=""/svg/details.svg"" style=""height: 16px; opacity: 0.5"" /></a>');
                                    msgDetailsExpander.click(function () {
                                        msgDetailsE.css('display', msgDetailsE.css('display') == 'none' ? '' : 'none');
                                    });
                                    msgTD2.append(msgDetailsExpander);
                                    msgTD2.append(msgDetailsE);
                                    msgTR.append(msgTD2);
                                                                        
                                    messagesTable.append(msgTR);
                                });
                                                          
                           ");
            WriteLiteral(@"     $('#messagesLoading').css('display', 'none');
                                $('#messagesPanel').css('display', '');
                                
                                $('#messagesTableDiv').scrollTop(
                                    $('#messagesTableDiv')[0].scrollHeight - $('#messagesTableDiv')[0].clientHeight
                                );

                                var localUser = getLocalUser(localUserId);
                                if (localUser && localUser.IsConnected) {                                
                                    $('#message').focus();
                                }
                            
                                selectedContactId = contactId;
                                selectedLocalUserId = localUserId;

                                updateSendMessagePanelVisibility();
                            });
                        }
                    }    
                    
                    function sendMessage() {
                        var message = $('#message').val();
                        $.getJSON('/XHR/SendMessage?contactId=' + selectedContactId + '&localUserId=' + selectedLocalUserId + '&message=' + encodeURIComponent(message), f");
            WriteLiteral(@"unction (r) {
                            if (r.success) {
                                loadMessages(selectedContactId, selectedLocalUserId);
                            }
                            else {
                                alert('can not send message: ' + r.errorDescription);
                            }
                        });
                        $('#message').val('');
                    }     

                    function loadLocalUsersAndContacts() {
                        $.getJSON('/XHR/LocalUsersAndContacts', function (r) {
                            localUsersAndContactsApiResponse = r;
                            updateSendMessagePanelVisibility();
                            $('#leftPanel').html('');
                            $.each(r, function (i0, localUser) {
                                var userDiv = $(""<div/>"");
                                var userSpan = $('<span/>'); userSpan.attr('class', 'itemTitle');                              
                                
                                if (localUser.ContainsUnreadMessages)
                                    userSpan.append($(""<img src='/svg/unread.svg' style='heig");
            WriteLiteral(@"ht: 16px; margin-right: 4px' title='There are unread messages' class='blink-image' />""));  
                                if (localUser.IsConnected)
                                    userSpan.append($(""<img src='/svg/tick.svg' style='height: 16px; margin-right: 4px' title='Conected to P2P network' />""));  
                                else
                                    userSpan.append($(""<img src='/svg/hourglass.svg' style='height: 16px; margin-right: 4px' title='Connecting to P2P network...' />"")); 

                                userSpan.append(document.createTextNode(localUser.UserAliasID));

                                var userButtonsSpan = $('<span/>'); userButtonsSpan.attr('class', 'itemButtons');                                
                                var detailsButton = $('<a title=""Details""><img src=""/svg/details.svg"" style=""height: 16px; opacity: 0.5"" /></a>');
                                detailsButton.attr('href', '/LocalUsers/Details/' + localUser.Id);
          ");
            WriteLiteral(@"                      userButtonsSpan.append(detailsButton);
                                var addNewContactButton = $('<a title=""Add new contact""><img src=""/svg/add-contact.svg"" style=""margin-left: 3px; height: 18px"" /></a>');
                                addNewContactButton.attr('href', '/Contacts/Add/' + localUser.Id);
                                userButtonsSpan.append(addNewContactButton);
                                var deleteButton = $('<a style=""margin-left: 5px"" title=""Delete""><img src=""/svg/delete.svg"" style=""height: 15px"" /></a>');
                                deleteButton.attr('href', '/LocalUsers/Delete/' + localUser.Id);
                                userButtonsSpan.append(deleteButton);
                                userSpan.append(userButtonsSpan);
                                userDiv.append(userSpan);

                                var contactsDiv = $(""<div></div>"");
                                $.each(localUser.Contacts, function (i1, co");
            WriteLiteral(@"ntact) {
                                    var contactDiv = $('<div title=""Select the contact to send/receive messages"" style=""padding-left: 20px"" class=""itemTitle contactDiv"" />');
                                    var contactSpan = $('<span></span>');                                  
                                    if (contact.ContainsUnreadMessages)
                                        contactSpan.append(""<img src='/svg/unread.svg' style='height: 16px; margin-right: 4px' title='There are unread messages' class='blink-image' />"");  
                                    contactSpan.append('<img style=""margin-right: 3px; height: 18px"" src=""/svg/contact.svg"" />');
                                    contactSpan.append(document.createTextNode(contact.UserAliasID));
                                    contactDiv.append(contactSpan);       

                                    var contactButtonsSpan = $('<span/>'); contactButtonsSpan.attr('class', 'itemButtons');
               ");
            WriteLiteral(@"                     var detailsButton = $('<a title=""Details""><img src=""/svg/details.svg"" style=""height: 16px; opacity: 0.5"" /></a>');
                                    detailsButton.attr('href', '/Contacts/Details?userId=' + localUser.Id + '&contactId=' + contact.Id);
                                    contactButtonsSpan.append(detailsButton);
                                    var deleteContactButton = $('<a style=""margin-left: 5px"" title=""Delete contact""><img src=""/svg/delete.svg"" style=""height: 15px"" /></a>');
                                    deleteContactButton.attr('href', '/Contacts/Delete?userId=' + localUser.Id + '&contactId=' + contact.Id);
                                    contactButtonsSpan.append(deleteContactButton);
                                    contactDiv.append(contactButtonsSpan);

                                    contactDiv.click(function () {
                                        $('.contactDivSelected').attr('class', 'itemTitle contactDiv');
                           ");
            WriteLiteral(@"             contactDiv.attr('class', 'itemTitle contactDivSelected');
                                        loadMessages(contact.Id, localUser.Id);
                                    });
                                    if (contact.Id == selectedContactId && localUser.Id == selectedLocalUserId) {
                                        contactDiv.attr('class', 'itemTitle contactDivSelected');
                                    }

                                    contactsDiv.append(contactDiv);
                                });

                                userDiv.append(contactsDiv);

                                $('#leftPanel').append(userDiv);
                            });
                        });
                    }
                    
                    function loadRecentGuiPainLogMessages() {
                        $.getJSON('/XHR/RecentGuiPainLogMessages', function (r) {                           
                            $('#recentGuiPainLogMessages').html('');
                      ");
            WriteLiteral(@"      $.each(r, function (i0, message) {
                                var messageDiv = $(""<div/>"");                                
                                messageDiv.append(message.Message);
                                $('#recentGuiPainLogMessages').append(messageDiv);
                            });
                        });
                    }

                    $(document).ready(function () {
                        $(""#message"").keypress(function (e) {
                            var code = (e.keyCode ? e.keyCode : e.which);
                            if (code == 13) {
                                e.preventDefault();
                                sendMessage();
                            }
                        });         

                        setInterval(function () { // check for new messages
                            if (selectedContactId >= 0 && selectedLocalUserId >= 0) // if some contact is selected
                            {
                                $.getJSON('/XHR/Messag");
            WriteLiteral(@"esVersion?contactId=' + selectedContactId + '&localUserId=' + selectedLocalUserId, function (r) {
                                    if (r.messagesVersion != latestMessagesVersion) {
                                        loadMessages(selectedContactId, selectedLocalUserId);
                                    }
                                });
                            }
                        }, 1000);

                        loadLocalUsersAndContacts();
                        setInterval(function () { // check for new messages
                            loadLocalUsersAndContacts();
                        }, 5000);

                        loadRecentGuiPainLogMessages();
                        setInterval(function () { // check for GUI pain log messages
                            loadRecentGuiPainLogMessages();
                        }, 2300);

                    });
                </script>
                <div style=""min-width: 150px;  min-height: 470px; text-align: left; background-color: #FFF; padding: 10px; border-right: 1px solid #DDD"">
                    <div id=""leftPanel""></div>
                    <div>");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "207d80d3ffd2ff6257c76e194b94bf673f2a896021346", async() => {
                WriteLiteral("create new account");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Controller = (string)__tagHelperAttribute_1.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral(@"</div>
                </div>
            </td>
            <td valign=""top"" style=""min-width: 300px"">
                <div id=""messagesPleaseSelectContact"">
                    <span style=""vertical-align: central; text-align: center"">please select contact on the left panel</span>
                </div>
                <div id=""messagesContactIsUnconfirmed"" style=""display: none"">
                    <span style=""vertical-align: central; text-align: center"">contact is not confirmed by remote side</span>
                </div>
                <div id=""messagesLoading"" style=""display: none"">
                    <span style=""vertical-align: central; text-align: center"">loading...</span>
                </div>

                <div id=""messagesPanel"" style=""text-align: left; padding: 10px; display: none"">
                    <div style=""height: 400px; overflow-y: auto; width: 100%"" id=""messagesTableDiv"">
                        <table id=""messag");
            WriteLiteral(@"esTable"" style=""width: 100%""><tbody /></table>
                    </div>
                    <table id=""sendMessagePanel"" >
                        <tr>
                            <td><textarea rows=""2"" cols=""50"" placeholder=""Enter your message here"" id=""message""></textarea></td>
                            <td valign=""center""><a href=""javascript:sendMessage()"" title=""Send message"" style=""margin-left: 5px""><img src=""/svg/send.svg"" style=""height: 24px"" /></a></td>
                        </tr>
                    </table>
                    <div id=""cantSendMessagePanel""></div>
                    <div style=""color: #999; font-size: 0.8em; text-align: left; margin-left: 4px"">
                        The messages are not saved to any database, and they are erased when you restart the software
                    </div>
                </div>

            </td>
        </tr>
    </table>
</div>
");
        }
        #pragma warning restore 1998

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
