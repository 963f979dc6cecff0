<%@ Page Language="C#" Inherits="elvito.NintexExcelReader.ExcelReaderDialog" %>
<!DOCTYPE html>
<html>
<head>
	<title>Daten aus Exceldatei lesen</title>
	<script type="text/javascript">
		// The designer hands the settings in as the XML document configXml: each Parameter holds
		// its value in PrimitiveValue/@Value, or a variable's name in Variable/@Name.
		function eachParameter(exchange) {
			var parameters = configXml.getElementsByTagName("Parameter");
			for (var i = 0; i < parameters.length; i++) {
				var value = parameters[i].firstElementChild;
				exchange(document.getElementById(parameters[i].getAttribute("Name")), value, value.nodeName == "Variable" ? "Name" : "Value");
			}
		}

		function TPARetrieveConfig() {
			eachParameter(function (input, value, attribute) { input.value = value.getAttribute(attribute) || ""; });
		}

		function TPAWriteConfig() {
			eachParameter(function (input, value, attribute) { value.setAttribute(attribute, input.value); });
			return true;
		}
	</script>
</head>
<body>
	<label for="WorkbookURL">URL</label> <input id="WorkbookURL" type="text" /><br />
	<label for="SheetName">Arbeitsblatt</label> <input id="SheetName" type="text" /><br />
	<label for="CellReference">Zelle</label> <input id="CellReference" type="text" /><br />
	<label for="CellValueOutput">Speichern in</label> <input id="CellValueOutput" type="text" />
</body>
</html>
